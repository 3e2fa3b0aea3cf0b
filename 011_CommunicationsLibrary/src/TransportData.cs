/*
 * Defines the message object that travels over the pipes as XML text: Serialize builds that text
 * on the sending side, and Deserialize rebuilds the object in the server's read loop.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace CommunicationsLibrary
{
  public delegate void RefreshLicenseDelegate(bool forceClose);
  public delegate void ResetSharedPrefDelegate();

  [Serializable]
  public class TransportData
  {
    public string Message { get; set; }
    public enRequestType RequestType { set; get; }
    public Guid MessageContext { get; set; }
    
    /// <summary>
    /// XmlSerializer needs this parameterless constructor to rebuild a message; Message stays null
    /// and MessageContext stays Guid.Empty.
    /// </summary>
    public TransportData()
    {
      this.RequestType = enRequestType.Default;
    }

    public TransportData(string msg, enRequestType reqType, Guid msgContext)
    {
      this.Message = msg;
      this.RequestType = reqType;
      this.MessageContext = msgContext;
    }
    public static string Serialize(TransportData tdo)
    {
      XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
      // Mapping an empty prefix to an empty namespace keeps the default xsi and xsd declarations
      // off the root element.
      ns.Add("", "");

      XmlSerializer xs = new XmlSerializer(typeof(TransportData));

      using (StringWriter sw = new StringWriter())
      {
        xs.Serialize(sw, tdo, ns);
        return sw.ToString();
      }
    }

    public static TransportData Deserialize(string xml)
    {
      XmlSerializer xs = new XmlSerializer(typeof(TransportData));

      using (StringReader sr = new StringReader(xml))
      {
        return (TransportData)xs.Deserialize(sr);
      }
    }
  }
}
