namespace IxveTo.Sdk
{
    /// <summary>
    /// One camera notification (register change) as queued by QueueNotification and drained by
    /// ProcessNotificationsAsync.
    /// </summary>
    public class NotificationData
    {
        public ulong SequencId { get; set; }

        /// <summary>
        /// True for the first notification after a (re)subscription; the sequence check takes its
        /// id as the new baseline.
        /// </summary>
        public bool StartsSubscription { get; set; }

        public uint RegAddress { get; set; }

        public uint RegValue { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
