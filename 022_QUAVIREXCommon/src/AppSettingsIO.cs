using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace QUAVIREX.Common
{
    /// <summary>
    /// Reads and writes one application's settings object ([Serializable], an IAppSettings) as a whole
    /// object graph in its settings file under the user's local application data folder
    /// (QUAVIREX\&lt;filename&gt;, e.g. quavirex_shared.cfg).
    /// </summary>
    public class AppSettingsIO
    {
        private string _filePath;

        public AppSettingsIO(string filename)
        {
            _filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "QUAVIREX", filename);
        }

        public string FilePath
        {
            get { return _filePath; }
        }

        /// <summary>
        /// Writes the settings, creating the folder when needed.
        /// </summary>
        public void Save(IAppSettings settings)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
            using (FileStream fs = new FileStream(_filePath, FileMode.Create, FileAccess.Write))
            {
                new BinaryFormatter().Serialize(fs, settings);
            }
        }

        /// <summary>
        /// Replaces settings with the stored object. Returns false, leaving settings as they were, when
        /// there is no file or it does not hold settings of the same type.
        /// </summary>
        public bool Load(ref IAppSettings settings)
        {
            if (!File.Exists(_filePath))
                return false;
            try
            {
                using (FileStream fs = new FileStream(_filePath, FileMode.Open, FileAccess.Read))
                {
                    object stored = new BinaryFormatter().Deserialize(fs);
                    if (stored == null || stored.GetType() != settings.GetType())
                        return false;
                    settings = (IAppSettings)stored;
                    return true;
                }
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
                return false;
            }
        }
    }
}
