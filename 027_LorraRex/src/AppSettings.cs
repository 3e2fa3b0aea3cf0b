using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Linq;

namespace LorraRex
{
    public static class AppSettings
    {

        /// <summary>
        /// Reads specific key type then cast to View generic object from app.config.
        /// </summary>
        /// <typeparam name="T">generic object type</typeparam>
        /// <param name="key">name of the appSettings key</param>
        /// <returns></returns>
        public static T Get<T>(string key)
        {
            var value = System.Configuration.ConfigurationManager.AppSettings[key];

            // Blank or whitespace-only values count as missing here, unlike the section overloads,
            // which accept an empty string.
            if (string.IsNullOrWhiteSpace(value))
                throw new InvalidOperationException("key not found in App.config file.");

            // ConvertFromInvariantString parses numbers and dates culture-independently, so "1.5"
            // means the same on every machine.
            return (T)TypeDescriptor
                .GetConverter(typeof(T))
                .ConvertFromInvariantString(value);
        }


        /// <summary>
        /// Reads specific key type from the specific section, then cast to generic object from the sectio app.config.
        /// </summary>
        /// <typeparam name="T">generic object type</typeparam>
        /// <param name="section">specific section name or null</param>
        /// <param name="key">name of the appSettings key</param>
        /// <returns></returns>
        public static T Get<T>(string section, string key)
        {
            // GetSection returns null for an unknown section; the cast throws InvalidCastException
            // if the section is not a NameValueCollection type.
            var configSection = (NameValueCollection)ConfigurationManager.GetSection(section)
                                ?? throw new InvalidOperationException($"section: '{section}' not found in App.config file.");

            // Only a missing key throws; an empty value is passed to the converter, which may
            // throw for non-string types.
            var value = configSection[key]
                ?? throw new InvalidOperationException($"key: '{key}' not found in App.config file.");

            return (T)TypeDescriptor
                       .GetConverter(typeof(T))
                       .ConvertFromInvariantString(value);

        }

        /// <summary>
        /// Reads specific key type from the section, the cast to View generic object from the section app.config
        
        /// </summary>
        /// <typeparam name="T">generic object type</typeparam>
        /// <param name="configSection">NameValueCollection is instance of ConfigurationAppSettings: ConfigurationManager.GetSection("appSettings")</param>
        /// <param name="key">name of the appSettings key</param>
        /// <returns></returns>
        public static T Get<T>(NameValueCollection configSection, string key)
        {
            var value = configSection[key] ?? throw new InvalidOperationException($"key: '{key}' not found in App.config file.");

            return (T)TypeDescriptor
                       .GetConverter(typeof(T))
                       .ConvertFromInvariantString(value);

        }

        /// <summary>
        /// Reads specific key type then cast to View generic object from app.config. Refresh App.config first.
        /// </summary>
        /// <typeparam name="T">generic object type</typeparam>
        /// <param name="key">name of the appSettings key</param>
        /// <returns></returns>
        public static T RefreshGet<T>(string key)
        {
            // Drops the cached appSettings so the value is re-read from disk, picking up edits
            // made by another process or by SetInFile.
            ConfigurationManager.RefreshSection("appSettings");

            var value = System.Configuration.ConfigurationManager.AppSettings[key];

            if (string.IsNullOrWhiteSpace(value))
                throw new InvalidOperationException("key not found in App.config file.");

            return (T)TypeDescriptor
                    .GetConverter(typeof(T))
                    .ConvertFromInvariantString(value);
        }

        /// <summary>
        /// Reads all key type from section's collection then cast to NameValueCollection.
        /// </summary>
        /// <param name="sectionName">name of the section</param>
        /// <returns></returns>
        public static NameValueCollection GetSection(string sectionName)
        {
            return (NameValueCollection)ConfigurationManager.GetSection(sectionName)
                   ?? throw new InvalidOperationException($"sectionName: '{sectionName}' not found in App.config file.");
        }


        /// <summary>
        /// Get a section from the configuration, then cast it to a generic
        /// object. The type name must match the name attribute of the sectionGroup 
        /// followed by a dot (.) the name attribute of the section element, then
        /// followed by a dot (.) followed by type name of the generic object.
        /// </summary>
        /// <typeparam name="T">generic object type</typeparam>
        /// <param name="sectionName">name of the section</param>
        /// <returns></returns>
        public static T GetConfigurationSection<T>(string sectionName)
        {
            // The cast throws InvalidCastException if the configured section handler produces a
            // different type than T.
            return (T)(ConfigurationManager.GetSection(sectionName)
                ?? throw new InvalidOperationException($"sectionName: '{sectionName}' not found in App.config file."));
        }


        /// <summary>
        /// Get a section from the configuration which has refreshed first, then cast it to a generic
        /// object. The type name must match the name attribute of the sectionGroup 
        /// followed by a dot (.) the name attribute of the section element, then
        /// followed by a dot (.) followed by type name of the generic object.
        /// </summary>
        /// <typeparam name="T">generic object type</typeparam>
        /// <param name="sectionName">name of the section group</param>
        /// <returns></returns>
        public static T RefreshGetConfigurationSection<T>(string sectionName)
        {
            // Refreshing first makes this read reflect the config file as now on disk rather than
            // the copy cached at first access.
            ConfigurationManager.RefreshSection(sectionName);

            return (T)(ConfigurationManager.GetSection(sectionName)
                ?? throw new InvalidOperationException($"sectionName: '{sectionName}' not found in App.config file."));
        }

        /// <summary>
        /// Requests the config manager to refresh the specified section.
        /// This function should be called after each edit to the config file. 
        /// </summary>
        public static void RefreshConfigurationSection(string sectionName)
        {
            // Failures are swallowed; a following Get call reports a missing or broken section.
            try
            {
                ConfigurationManager.RefreshSection(sectionName);
            }
            catch
            {
                //ignore -- assume the GET method handles it...
            }
        }

        /// <summary>
        /// Sets a new key with a typed Value to configuration file in memory.
        /// </summary>
        /// <param name="key">name of the appSettings key</param>
        /// <param name="value">new typed Value</param>
        public static void SetInMemory(string key, string value)
        {
            // Changes only the running process's copy; nothing is written to disk and a later
            // refresh discards it.
            ConfigurationManager.AppSettings.Set(key, value);
        }

        /// <summary>
        /// Sets a new key with a typed Value to configurationfile in file system.
        /// </summary>
        /// <param name="key">name of the appSettings key</param>
        /// <param name="value">new typed Value</param>
        public static void SetInFile(string key, string value)
        {
            var configurationFile = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Settings[key] is null for a key not already in the file, so such a key is added.
            if (configurationFile.AppSettings.Settings[key] == null)
                configurationFile.AppSettings.Settings.Add(key, value);
            else
                configurationFile.AppSettings.Settings[key].Value = value;
            configurationFile.Save(ConfigurationSaveMode.Modified);

            // Saving does not refresh the cached section; without this, Get would keep returning
            // the old value.
            System.Configuration.ConfigurationManager.RefreshSection("appSettings");
        }

        /// <summary>
        /// Does the specified key exist in the appSettings.
        /// </summary>
        /// <param name="myKey">my key.</param>
        /// <returns>
        ///   <c>true</c> if [contains key] [the specified my key]; otherwise, <c>false</c>.
        /// </returns>
        public static bool KeyExists(string myKey)
        {
            try
            {
                // Exact, case-sensitive match on key names.
                return System.Configuration.ConfigurationManager.AppSettings.AllKeys
                    .Any(key => key == myKey);
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
