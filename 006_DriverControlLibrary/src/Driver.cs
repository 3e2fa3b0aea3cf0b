/*
 * Holds a driver's name, date, version, provider and INF path as settable properties, keeping the
 * version as a string rather than a parsed number.
 */
using System;

namespace DriverControlLibrary
{
    class Driver
    {
        public Driver()
        {
            m_name = null;
            // new DateTime() equals DateTime.MinValue, so an unset date sorts earlier than any
            // real date.
            m_date = new DateTime();    
            m_version = null;
            m_provider = null;
            m_infPath = null;
        }

        /// <summary>
        /// Values are stored as given, so a null or empty name, version, provider or INF path is
        /// kept unchanged.
        /// </summary>
        public Driver(string name, DateTime date , string version, string provider , string infPath)
        {
            m_name = name;
            m_date = date;
            m_version = version;
            m_provider = provider;
            m_infPath = infPath;
        }

        private string m_name;
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        private DateTime m_date;
        public DateTime Date
        {
            get { return m_date; }
            set { m_date = value; }
        }

        private string m_version;
        public string Version
        {
            get { return m_version; }
            set { m_version = value; }
        }

        private string m_provider;
        public string Provider
        {
            get { return m_provider; }
            set { m_provider = value; }
        }

        private string m_infPath;
        public string INFPath
        {
            get { return m_infPath; }
            set { m_infPath = value; }
        }
    }
}
