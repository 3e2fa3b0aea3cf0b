namespace RecordingViewer.Properties
{
    /// <summary>
    /// The viewer's settings: the servers of the update download and of the mail. Their values
    /// point at this machine (the stand-ins of stubs/UpdateServer and stubs/SmtpServer); the
    /// program's .config can set others.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Base address of the update server; the notice of the latest version lies below it.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:8089/")]
        public string UpdateServer
        {
            get
            {
                return ((string)(this["UpdateServer"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("127.0.0.1")]
        public string MailServer
        {
            get
            {
                return ((string)(this["MailServer"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2525")]
        public int MailPort
        {
            get
            {
                return ((int)(this["MailPort"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("viewer@localhost")]
        public string MailFrom
        {
            get
            {
                return ((string)(this["MailFrom"]));
            }
        }
    }
}
