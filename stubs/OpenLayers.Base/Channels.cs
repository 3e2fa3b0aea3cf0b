// Stand-in for the channel types of OpenLayers.Base: the channels a subsystem supports (one
// SupportedChannelInfo each, holding the sensor settings the code gives it), the entries of a channel
// list, and the channel list itself, looked up by position or by physical channel number.
using System.Collections.Generic;

namespace OpenLayers.Base
{
    public class SupportedChannelInfo
    {
        internal SupportedChannelInfo(SubsystemType type, int physicalChannel)
        {
            SubsystemType = type;
            PhysicalChannelNumber = physicalChannel;
        }

        public SubsystemType SubsystemType { get; }
        public int PhysicalChannelNumber { get; }
        public ExcitationCurrentSource ExcitationCurrentSource { get; set; }
        public CouplingType Coupling { get; set; }
        public double SensorGain { get; set; } = 1.0;
        public double SensorOffset { get; set; }
    }

    public class SupportedChannels
    {
        readonly SubsystemType _type;
        readonly SupportedChannelInfo[] _channels;

        internal SupportedChannels(SubsystemType type, int count)
        {
            _type = type;
            _channels = new SupportedChannelInfo[count];
            for (int i = 0; i < count; i++)
            {
                _channels[i] = new SupportedChannelInfo(type, i);
            }
        }

        internal SubsystemType Type { get { return _type; } }

        public int Count { get { return _channels.Length; } }

        public SupportedChannelInfo GetChannelInfo(SubsystemType type, int physicalChannel)
        {
            if (type != _type || physicalChannel < 0 || physicalChannel >= _channels.Length)
            {
                throw new OlException("Channel " + physicalChannel + " is not supported by " + type);
            }
            return _channels[physicalChannel];
        }
    }

    public class ChannelListEntry
    {
        public ChannelListEntry(SupportedChannelInfo channelInfo)
        {
            Info = channelInfo;
        }

        internal SupportedChannelInfo Info { get; }
        public int PhysicalChannelNumber { get { return Info.PhysicalChannelNumber; } }
        public double Gain { get; set; } = 1.0;
    }

    public class ChannelList
    {
        readonly SupportedChannels _supported;
        readonly List<ChannelListEntry> _entries = new List<ChannelListEntry>();

        internal ChannelList(SupportedChannels supported)
        {
            _supported = supported;
        }

        public int Count { get { return _entries.Count; } }

        public ChannelListEntry this[int index] { get { return _entries[index]; } }

        /// <summary>Adds the entry and returns its position in the list.</summary>
        public int Add(ChannelListEntry entry)
        {
            _entries.Add(entry);
            return _entries.Count - 1;
        }

        /// <summary>Adds a physical channel with its default settings.</summary>
        public int Add(int physicalChannel)
        {
            return Add(new ChannelListEntry(_supported.GetChannelInfo(_supported.Type, physicalChannel)));
        }

        /// <summary>Position of the first entry for the physical channel, or -1.</summary>
        public int IndexOf(int physicalChannel)
        {
            return _entries.FindIndex(e => e.PhysicalChannelNumber == physicalChannel);
        }

        internal int IndexOf(ChannelListEntry entry)
        {
            return _entries.IndexOf(entry);
        }

        public void Clear()
        {
            _entries.Clear();
        }
    }
}
