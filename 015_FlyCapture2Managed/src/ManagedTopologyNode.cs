/*
 * Represents one node of a device topology tree: its GUID, device id, node type, interface type,
 * child nodes and per-port connection types. Children are held as further nodes, so a tree is
 * walked by calling GetNumChildren and GetChild recursively. Static TranslatePortType and
 * TranslateNodeType convert to and from the native enums by numeric cast. Disposal does no work
 * beyond calling an empty Destroy.
 */
using System;
using System.Collections.Generic;

namespace FlyCapture2Managed
{
   // Wrapper around FlyCapture2::TopologyNode
   public class ManagedTopologyNode : IDisposable
   {
       public enum PortType
       {
           /// <summary>
           /// Values start at 1, not 0, and are cast straight to and from the native enum, so they
           /// must keep matching its numbers.
           /// </summary>
           NotConnected = 0x1,
           ConnectedToParent = 0x2,
           ConnectedToChild = 0x3
       }

       public enum NodeType
       {
           Computer = 0,
           Bus = 1,
           Camera = 2,
           Node = 3
       }

      /// <summary>
      /// Private, so outside code gets new nodes only through the copy constructor.
      /// </summary>
      private ManagedTopologyNode()
      {
      }
      
      // Copy constructor
      public ManagedTopologyNode( ManagedTopologyNode other )
      {
         // The copy shares the same List instances for children and ports with other rather than
         // getting new ones.
         m_guid = other.GetGuid();
         m_deviceId = other.GetDeviceId();
         m_nodeType = other.GetNodeType();
         m_interfaceType = other.GetInterfaceType();
         m_children = other.GetChildren();
         m_ports = other.GetPorts();
      }

      // Accessors
      public ManagedMELREMEXGuid GetGuid() {

          ManagedMELREMEXGuid managedGuid = m_guid;
          return managedGuid;
      } 

      public int GetDeviceId() {
          return m_deviceId;
      }

      public NodeType GetNodeType() {
          return m_nodeType;
      }

      public InterfaceType GetInterfaceType() {
          return m_interfaceType;
      }

      public UInt32 GetNumChildren()
      {
          return (uint)m_children.Count;
      }

      public ManagedTopologyNode GetChild(UInt32 position)
      {
          // An out-of-range position throws ArgumentOutOfRangeException from the list; a position
          // above int.MaxValue casts to a negative index and throws the same way.
          return (ManagedTopologyNode)m_children[(int)position];
      }

      public UInt32 GetNumPorts()
      {
          return (uint)m_ports.Count;
      }

      public PortType GetPortType(UInt32 position)
      {
          return (PortType)m_ports[(int)position];
      }

      // Functions to convert between manage/native PortTypes
      internal static FlyCapture2.TopologyNode.PortType TranslatePortType(
        ManagedTopologyNode.PortType portType )
      {
          // A plain cast, so, for example, ConnectedToChild (3) becomes the native value 3
          // whatever it is named there.
          FlyCapture2.TopologyNode.PortType result = (FlyCapture2.TopologyNode.PortType)portType;
          return result;
      }

      internal static ManagedTopologyNode.PortType TranslatePortType(
          FlyCapture2.TopologyNode.PortType portType)
      {
          ManagedTopologyNode.PortType result = (ManagedTopologyNode.PortType)portType;
          return result;
      }

      //  Functions to convert between manage/native NodeType
      internal static FlyCapture2.TopologyNode.NodeType TranslateNodeType(ManagedTopologyNode.NodeType portType)
      {
          FlyCapture2.TopologyNode.NodeType result = (FlyCapture2.TopologyNode.NodeType)portType;
          return result;
      }

      internal static ManagedTopologyNode.NodeType TranslateNodeType(FlyCapture2.TopologyNode.NodeType portType)
      {
          ManagedTopologyNode.NodeType result = (ManagedTopologyNode.NodeType)portType;
          return result;
      }

      // Internal functions to access private attributes by other classes
      private List<ManagedTopologyNode> GetChildren() {
          // Returns the list itself, not a copy; this is why the copy constructor ends up sharing
          // children.
          List<ManagedTopologyNode> mgdChildren = m_children;
          return mgdChildren;
      }

      private List<PortType> GetPorts() 
      {
          List<PortType> mgdPorts = m_ports;
          return mgdPorts;
      }

      private void Destroy()
      {
      }

      #region IDisposable Members

      protected virtual void
      Dispose( Boolean bDisposing )
      {
         if (bDisposing)
         {
            Destroy();
         }
      }
      public void Dispose()
      {
         // Dispose
         Dispose( true );
         GC.SuppressFinalize( this );
      }

      #endregion

      private ManagedMELREMEXGuid m_guid;
      private int m_deviceId;
      private InterfaceType m_interfaceType;
      private NodeType m_nodeType;
      private List<ManagedTopologyNode> m_children;
      private List<ManagedTopologyNode.PortType> m_ports;

   }

}
// End of FlyCapture2
