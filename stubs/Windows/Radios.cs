// Stand-in for Windows.Devices.Radios: the machine has one Bluetooth radio, switched on.
using System.Collections.Generic;
using Windows.Foundation;

namespace Windows.Devices.Radios
{
    public enum RadioKind { Other, WiFi, MobileBroadband, Bluetooth, FM }

    public enum RadioState { Unknown, On, Off, Disabled }

    public class Radio
    {
        public RadioKind Kind { get; private set; }

        public RadioState State { get; private set; }

        public static IAsyncOperation<IReadOnlyList<Radio>> GetRadiosAsync() =>
            new AsyncOperation<IReadOnlyList<Radio>>(new List<Radio> { new Radio { Kind = RadioKind.Bluetooth, State = RadioState.On } });
    }
}
