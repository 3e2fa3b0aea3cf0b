/*
 * Defines a report tree of container, assets, collection measurement locations and files, which
 * XmlSerializer writes to and reads from an XML file. Each level keeps its child list in a private
 * field created by its constructors and exposes it through a getter-only property. XmlSerializer
 * fills such read-only list properties by adding to the existing list, so every parameterless
 * constructor must create it.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace QUAVIREX.Shared.Controls {
   [Serializable]
   public class ReportDataContainer {
      [XmlArray( "ReportItem_Asset"), XmlArrayItem( "ReportItem_Asset")]
      List<ReportItem_Asset> _listAssets;

      public ReportDataContainer() {
         _listAssets = new List<ReportItem_Asset>();
      }

      public string Name { get; set; }
      public List<ReportItem_Asset> AssetItems { get { return _listAssets; } }

      /// <summary>
      /// FileMode.Create overwrites an existing file; a missing directory or a write failure throws
      /// from the FileStream.
      /// </summary>
      public static void SaveDataAsXml( ReportDataContainer data, string filePath) {
         XmlSerializer serializer = new XmlSerializer( typeof(ReportDataContainer));
         using (FileStream stream = new FileStream( filePath, FileMode.Create)) {
            serializer.Serialize( stream, data);
         }
      }

      /// <summary>
      /// FileMode.Open throws if the file does not exist, and malformed XML makes Deserialize throw
      /// InvalidOperationException.
      /// </summary>
      public static ReportDataContainer LoadDataFromXml( string filePath) {
         XmlSerializer serializer = new XmlSerializer( typeof(ReportDataContainer));
         using (FileStream stream = new FileStream( filePath, FileMode.Open)) {
            return (ReportDataContainer)serializer.Deserialize( stream);
         }
      }
   }

   [Serializable]
   public class ReportItem_Asset {
      /// <summary>
      /// XmlSerializer requires this parameterless constructor, and the list it creates is the one
      /// deserialization adds to.
      /// </summary>
      public ReportItem_Asset() {
         _listColecMeasLocs = new List<ReportItem_CollMeasLoc>();
      }

      public ReportItem_Asset( string name, Guid id) {
         _listColecMeasLocs = new List<ReportItem_CollMeasLoc>();
         Name = name;
         Id = id;
      }

      public string Name { get; set; }
      public Guid Id { get; set; }
      
      [XmlArray( "ReportItem_CollMeasLoc"), XmlArrayItem( "ReportItem_CollMeasLoc")]
      List<ReportItem_CollMeasLoc> _listColecMeasLocs;
      public List<ReportItem_CollMeasLoc> ColMeasLocItems { get { return _listColecMeasLocs; } }
   }

   [Serializable]
   public class ReportItem_CollMeasLoc {
      public ReportItem_CollMeasLoc() {
         _listFiles = new List<ReportItem_File>();
      }

      public ReportItem_CollMeasLoc( string name, Guid id) {
         _listFiles = new List<ReportItem_File>();
         Name = name;
         Id = id;
      }

      public string Name { get; set; }
      public Guid Id { get; set; }

      [XmlArray( "ReportItem_File"), XmlArrayItem( "ReportItem_File")]
      List<ReportItem_File> _listFiles;
      public List<ReportItem_File> FileItems { get { return _listFiles; } }
   }

   [Serializable]
   public class ReportItem_File {
      public string Filename  { get; set; }
      public string Findings  { get; set; }
      public Guid   Id        { get; set; }
      /// <summary>
      /// Stored as an int so it serializes as a plain number; GetFileType and SetFileType convert
      /// to and from enReportingFileType, and an out-of-range number still casts without error.
      /// </summary>
      public int    FileType  { get; set; }

      public ReportItem_File() {
      }

      public enReportingFileType GetFileType() {
         return (enReportingFileType)FileType;
      }
      public void SetFileType( enReportingFileType fileType) {
         FileType = (int)fileType;
      }
   }
}
