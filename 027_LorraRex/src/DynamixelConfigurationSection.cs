/*
 * Maps a config section of pan/tilt settings onto typed objects. The configuration system reads
 * the section, builds each of the three collections from its named child element, and calls
 * CreateNewElement once per "add" entry to make an element whose attributes fill its properties.
 * Callers get the section, for example through AppSettings.GetConfigurationSection, and enumerate
 * each collection in file order to read typed PanTilt, mode, profile, range and gain values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;

namespace LorraRex
{
    /// <summary>
    /// Each property reads a child collection from the base indexer, so the collections exist only
    /// after the configuration system has loaded the section.
    /// </summary>
    public class DynamixelConfigurationSection : System.Configuration.ConfigurationSection
    {
        /// <summary>
        /// AddItemName "add" means each entry inside this element is written as an add element with
        /// the setting's attributes.
        /// </summary>
        [System.Configuration.ConfigurationProperty("PanTiltModeSettings")]
        [ConfigurationCollection(typeof(PanTiltModeSettings), 
            AddItemName = "add")]
        public PanTiltModeSettings PanTiltModeSettings
        {
            get { return (PanTiltModeSettings)this["PanTiltModeSettings"]; }
        }


        [System.Configuration.ConfigurationProperty("PanTiltProfileSettings")]
        [ConfigurationCollection(typeof(PanTiltProfileSettings),
            AddItemName = "add")]
        public PanTiltProfileSettings PanTiltProfileSettings
        {
            get { return (PanTiltProfileSettings)this["PanTiltProfileSettings"]; }
        }

        [System.Configuration.ConfigurationProperty("PanTiltRangeSettings")]
        [ConfigurationCollection(typeof(PanTiltRangeSettings),
            AddItemName = "add")]
        public PanTiltRangeSettings PanTiltRangeSettings
        {
            get { return (PanTiltRangeSettings)this["PanTiltRangeSettings"]; }
        }

    }

    /// <summary>
    /// The generic IEnumerable lets callers use foreach or LINQ over typed PanTiltModeSetting items
    /// without casting.
    /// </summary>
    public class PanTiltModeSettings : ConfigurationElementCollection, IEnumerable<PanTiltModeSetting>
    {
        /// <summary>
        /// Declared with new because it hides the base class's non-generic GetEnumerator; the cast
        /// below reaches that base enumerator.
        /// </summary>
        public new IEnumerator<PanTiltModeSetting> GetEnumerator()
        {
            // The foreach casts each stored element; this holds because CreateNewElement only ever
            // makes PanTiltModeSetting objects.
            foreach (PanTiltModeSetting setting in (IEnumerable)this)
            {
                yield return setting;
            }
        }

        /// <summary>
        /// Called by the configuration system once per add entry; its attributes are then loaded
        /// into the returned element.
        /// </summary>
        protected override ConfigurationElement CreateNewElement()
        {
            return new PanTiltModeSetting();
        }

        /// <summary>
        /// A fresh Guid makes every key unique, so no two entries ever collide: all entries are
        /// kept, even ones with the same PanTilt value, and lookup or removal by key never finds an
        /// element.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return Guid.NewGuid();
        }

    }
    /// <summary>
    /// IsRequired on each property makes loading the section fail if an add entry leaves out that
    /// attribute.
    /// </summary>
    public class PanTiltModeSetting : ConfigurationElement
    {
        [System.Configuration.ConfigurationProperty("PanTilt",
              IsRequired = true)]
        public PanTilt PanTilt
        {
            // The base indexer holds the value already converted from the attribute text to the
            // PanTilt type, so the cast matches the declared property type.
            get { return (PanTilt)this["PanTilt"]; }
            set { this["PanTilt"] = value; }
        }

        [System.Configuration.ConfigurationProperty("DriveMode",
             IsRequired = true)]
        public DriveMode DriveMode
        {
            get { return (DriveMode)this["DriveMode"]; }
            set { this["DriveMode"] = value; }
        }

        [System.Configuration.ConfigurationProperty("OperatingMode",
            IsRequired = true)]
        public OperatingMode OperatingMode
        {
            get { return (OperatingMode)this["OperatingMode"]; }
            set { this["OperatingMode"] = value; }
        }
    }

    /// <summary>
    /// Works like PanTiltModeSettings, with the same Guid keys, so duplicate profile entries are
    /// all kept.
    /// </summary>
    public class PanTiltProfileSettings : ConfigurationElementCollection, IEnumerable<PanTiltProfileSetting>
    {
        public new IEnumerator<PanTiltProfileSetting> GetEnumerator()
        {
            foreach (PanTiltProfileSetting setting in (IEnumerable)this)
            {
                yield return setting;
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new PanTiltProfileSetting();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return Guid.NewGuid();
        }

    }
    /// <summary>
    /// A profile entry for one PanTilt value; each of the three integers must be present and parse
    /// as an int.
    /// </summary>
    public class PanTiltProfileSetting : ConfigurationElement
    {
        [System.Configuration.ConfigurationProperty("PanTilt",
        IsRequired = true)]
        public PanTilt PanTilt
        {
            get { return (PanTilt)this["PanTilt"]; }
            set { this["PanTilt"] = value; }
        }

        [System.Configuration.ConfigurationProperty("ProfileAcceleration",
         IsRequired = true)]
        public int ProfileAcceleration
        {
            get { return (int)this["ProfileAcceleration"]; }
            set { this["ProfileAcceleration"] = value; }
        }

        [System.Configuration.ConfigurationProperty("ProfileVelocity",
       IsRequired = true)]
        public int ProfileVelocity
        {
            get { return (int)this["ProfileVelocity"]; }
            set { this["ProfileVelocity"] = value; }
        }

        [System.Configuration.ConfigurationProperty("MaxDistance",
        IsRequired = true)]
        public int MaxDistance
        {
            get { return (int)this["MaxDistance"]; }
            set { this["MaxDistance"] = value; }
        }

    }

    /// <summary>
    /// Works like the other two collections and keeps every range entry in file order.
    /// </summary>
    public class PanTiltRangeSettings : ConfigurationElementCollection, IEnumerable<PanTiltRangeSetting>
    {
        public new IEnumerator<PanTiltRangeSetting> GetEnumerator()
        {
            foreach (PanTiltRangeSetting setting in (IEnumerable)this)
            {
                yield return setting;
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new PanTiltRangeSetting();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return Guid.NewGuid();
        }

    }
    /// <summary>
    /// A range entry for one PanTilt value: position limits plus three ushort gains, so a gain
    /// attribute outside 0 to 65535 fails when the section is loaded.
    /// </summary>
    public class PanTiltRangeSetting : ConfigurationElement
    {
        [System.Configuration.ConfigurationProperty("PanTilt",
       IsRequired = true)]
        public PanTilt PanTilt
        {
            get { return (PanTilt)this["PanTilt"]; }
            set { this["PanTilt"] = value; }
        }

        [System.Configuration.ConfigurationProperty("MinPosition",
       IsRequired = true)]
        public int MinPosition
        {
            get { return (int)this["MinPosition"]; }
            set { this["MinPosition"] = value; }
        }

        [System.Configuration.ConfigurationProperty("MaxPosition",
        IsRequired = true)]
        public int MaxPosition
        {
            get { return (int)this["MaxPosition"]; }
            set { this["MaxPosition"] = value; }
        }

        [System.Configuration.ConfigurationProperty("PositionPGain",
       IsRequired = true)]
        public ushort PositionPGain
        {
            get { return (ushort)this["PositionPGain"]; }
            set { this["PositionPGain"] = value; }
        }

        [System.Configuration.ConfigurationProperty("PositionIGain",
      IsRequired = true)]
        public ushort PositionIGain
        {
            get { return (ushort)this["PositionIGain"]; }
            set { this["PositionIGain"] = value; }
        }

        [System.Configuration.ConfigurationProperty("PositionDGain",
      IsRequired = true)]
        public ushort PositionDGain
        {
            get { return (ushort)this["PositionDGain"]; }
            set { this["PositionDGain"] = value; }
        }

        /// <summary>
        /// The configuration system needs this parameterless constructor, since CreateNewElement
        /// builds elements with it before loading their attributes.
        /// </summary>
        public PanTiltRangeSetting()
        {
        }

        /// <summary>
        /// Sets the limits and gains through the properties; PanTilt is not set here and must be
        /// assigned separately.
        /// </summary>
        public PanTiltRangeSetting(int minPosition, int maxPosition,
            ushort positionPGain, ushort positionIGain, ushort positionDGain)
        {
            MinPosition = minPosition;
            MaxPosition = maxPosition;
            PositionPGain = positionPGain;
            PositionIGain = positionIGain;
            PositionDGain = positionDGain;
        }
    }
}
