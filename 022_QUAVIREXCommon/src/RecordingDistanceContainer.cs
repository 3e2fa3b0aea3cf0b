/*
 * Holds a list of RecordingDistance entries and converts the whole container to and from an XML
 * string with XmlSerializer. The active entry is found by scanning for its flag rather than being
 * stored separately. The constructor creates an empty list, but Distances can replace it.
 */
using System.Collections.Generic;

namespace QUAVIREX.Common
{
    [System.Serializable]
    public class RecordingDistanceContainer
    {
        #region Member Variables

        private List<RecordingDistance> _distances;

        #endregion

        #region Constructor

        public RecordingDistanceContainer()
        {
            _distances = new List<RecordingDistance>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the first entry whose ActiveDistance is true. It returns null when the list is
        /// null, empty or has no active entry; if several entries are flagged, list order decides.
        /// </summary>
        public RecordingDistance ActiveDistance
        {
            get
            {
                if (_distances != null && _distances.Count > 0)
                {
                    foreach (var item in _distances)
                    {
                        if (item.ActiveDistance == true)
                        {
                            return item;
                        }
                    }
                }
                return null;
            }
        }

        public List<RecordingDistance> Distances
        {
            get
            {
                return _distances;
            }
            set
            {
                _distances = value;
            }
        }

        #endregion

        public void AddDistance(RecordingDistance distance)
        {
           _distances.Add(distance);
        }

        public void RemoveDistance(RecordingDistance distance)
        {
            // List.Remove matches with Equals, which RecordingDistance does not override, so only
            // the same instance is removed, not a copy made with the copy constructor. Only the
            // first occurrence is removed.
            _distances.Remove(distance);
        }

        public void ClearDistances()
        {
            _distances.Clear();
        }

        #region Methods

        public string Serialize()
        {
            // Uses the runtime type, so a derived container is written with its own members.
            System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(this.GetType());

            using (var textWriter = new System.IO.StringWriter())
            {
                xmlSerializer.Serialize(textWriter, this);
                return textWriter.ToString();
            }
        }

        public static RecordingDistanceContainer Deserialize(string xml)
        {
            // The reader prohibits DTDs, so input that contains one throws. With no resolver set,
            // no external resources are fetched.
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(RecordingDistanceContainer));

            using (var stringReader = new System.IO.StringReader(xml))
            using (var xmlReader = System.Xml.XmlReader.Create(stringReader, new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null }))
            {
                return serializer.Deserialize(xmlReader) as RecordingDistanceContainer;
            }
        }

        #endregion
    }
}
