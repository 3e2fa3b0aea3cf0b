/*
 * Records one editing action on annotations, ROIs or the grid as a read-only bundle of
 * description, source object, action type and affected items, and implements IUndoable. Each new
 * instance takes the next number from a counter shared by all instances, which gives actions their
 * creation order.
 */
using System;


using DevExpress.XtraPrinting;

namespace QUAVIREX.Shared.Controls
{
    public class ObjectAction : IUndoable
    {
        #region public enumerations

        public enum ObjectActionDirection
        {
            None = 0,
            Do,
            Undo,
            Redo,
        }

        public enum ObjectActionType
        {
            None = 0,
            AddAnnotation,
            DeleteAnnotation,
            RenameAnnotation,
            ChangeAnnotation,
            ResizeAnnotation,
            MoveAnnotation,
            ClearAllAnnotations,
            AddROI,
            DeleteROI,
            ClearAllROIs,
            ChangeROI,
            RescaleROI,
            AdjustROI,
            ROISet,
            AnnotationSet,
            RescaleGrid,            
        }
        #endregion enumerations


        #region public methods

        public ObjectAction(string desc, Object source, ObjectActionType type, Object[] items)
        {
            description = desc;
            sourceObject = source;
            actionType = type;
            actionItems = items;

            seqNo = NexSequenceNumber;
        }

        /// <summary>
        /// Wraps the single item in a one-element array so ActionItems has the same shape whichever
        /// constructor is used.
        /// </summary>
        public ObjectAction(string desc, Object source, ObjectActionType type, Object item)
        {   
            description = desc;
            sourceObject = source;
            actionType = type;
            actionItems = new Object[1];
            actionItems[0] = item;

            seqNo = NexSequenceNumber;
        }

        #endregion methods

        #region public properties

        public String Description
        {
            get { return description; }
        }

        public Object SourceObject
        {
            get { return sourceObject; }
        }

        public ObjectActionType ActionType
        {
            get { return actionType; }
        }

        public Object[] ActionItems
        {
            get { return actionItems; }
        }

        public int SequenceNumber
        {
            get { return seqNo; }
        }

        /// <summary>
        /// Post-increment returns the current count and then advances it, so the first ObjectAction
        /// created gets 0 and the next gets 1.
        /// </summary>
        protected static int NexSequenceNumber
        {
            get { return sequenceNumber++; }
        }
        #endregion properties


        #region private data

        /// <summary>
        /// The -1 is overwritten by both constructors.
        /// </summary>
        protected int seqNo=-1;

        protected static int sequenceNumber = 0;

        protected String description;

        protected Object sourceObject;

        protected ObjectActionType actionType;

        protected Object[] actionItems;

        #endregion data
    }
}
