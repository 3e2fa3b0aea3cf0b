/*
 * Holds a list of filter definitions together with a match-source flag, a cycle count and a
 * resolution factor, and turns the whole object into an XML string and back with XmlSerializer.
 * XmlSerializer writes only the public read/write properties and rebuilds the object through the
 * public parameterless constructor, so the private fields are saved only through their properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using ImageAccess;


namespace Hierarchy
{
    [Serializable()]
    public class FilterInfo
    {
        private List<FilterDefinition> _listFilters;
        private bool _matchSource;
        private float _numCycles;
        private float _resolutionFactor;

        public FilterInfo() { }

        public List<FilterDefinition> ListFilters
        {
            get
            {
                return this._listFilters;
            }
            set
            {
                this._listFilters = value;
            }
        }

        public bool MatchSource
        {
            get
            {
                return this._matchSource;
            }
            set
            {
                this._matchSource = value;
            }
        }

        public float NumCycles
        {
            get
            {
                return this._numCycles;
            }
            set
            {
                this._numCycles = value;
            }
        }

        public float ResolutionFactor
        {
            get
            {
                return this._resolutionFactor;
            }
            set
            {
                this._resolutionFactor = value;
            }
        }

        public string Serialize()
        {
            XmlSerializer serializer = new XmlSerializer(this.GetType());
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, this);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Builds a new FilterInfo from XML produced by Serialize. XmlSerializer throws an
        /// InvalidOperationException when the text is not valid XML for this type.
        /// </summary>
        public static FilterInfo Deserialize(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(FilterInfo));
            using (StringReader reader = new StringReader(xml))
            {
                return serializer.Deserialize(reader) as FilterInfo;
            }
        }
    }
}
