/*
 * Keeps undo and redo history as two ArrayLists used as stacks, with the newest entry at index 0.
 * Do pushes an action and clears redo history; Undo moves the top action from undo to redo and
 * Redo moves it back, and both return it. The actual reversal of an action is left to the caller.
 * The description and source properties peek at index 0 of each list. When StackDepth is positive,
 * each push trims the oldest entries from the end of the list that grew, and StackTrace turns on
 * dumping both lists to Trace after each change.
 */
using System;
using System.Collections;
using System.Diagnostics;

namespace QUAVIREX.Shared.Controls
{
	public class UndoManager
	{
		/// <summary>
		/// Index 0 is the top; entries are expected to be IUndoable, although the list does not
		/// enforce it.
		/// </summary>
		protected ArrayList undoStack = new ArrayList();
		protected ArrayList redoStack = new ArrayList();
        /// <summary>
        /// Zero or less means unlimited; otherwise a list keeps at most StackDepth - 1 entries
        /// after a push, for example 4 with a depth of 5, and none with a depth of 1.
        /// </summary>
        protected int stackDepth = 0;
        protected bool stackTrace = false;

        public int StackDepth
        {
            get
            {
                return this.stackDepth;
            }
            set
            {
                this.stackDepth = value;
            }
        }

        public bool CanUndo
        {
            get
            {
                return this.undoStack.Count > 0;
            }
        }
        public string UndoDescription
        {
            get
            {
                if (this.undoStack.Count > 0)
                {
                    // Entries that are not IUndoable give null, the same as an empty list.
                    IUndoable undoable = this.undoStack[0] as IUndoable;
                    if (undoable != null)
                        return undoable.Description;
                }
                return null;
            }
        }

        public object UndoSource
        {
            get
            {
                if (this.undoStack.Count > 0)
                {
                    IUndoable undoable = this.undoStack[0] as IUndoable;
                    if (undoable != null)
                        return undoable.SourceObject;
                }
                return null;
            }
        }

        public bool CanRedo
        {
            get
            {
                return this.redoStack.Count > 0;
            }
        }
        public string RedoDescription
        {
            get
            {
                if (this.redoStack.Count > 0)
                {
                    IUndoable undoable = this.redoStack[0] as IUndoable;
                    if (undoable != null)
                        return undoable.Description;
                }
                return null;
            }
        }

        public object RedoSource
        {
            get
            {
                if (this.redoStack.Count > 0)
                {
                    IUndoable undoable = this.redoStack[0] as IUndoable;
                    if (undoable !=  null)
                        return undoable.SourceObject;
                }
                return null;
            }
        }

        public void Reset()
        {
            this.undoStack.Clear();
            this.redoStack.Clear();
        }

        /// <summary>
        /// Matches by reference on SourceObject, removing every action tied to that object from
        /// both lists while leaving the others in order.
        /// </summary>
        public void Reset(object source)
        {
            // Scan the undo stack for the given object and delete any references to it.
            for (int i = 0; i < this.undoStack.Count; i++)
            {
                if (((IUndoable)this.undoStack[i]).SourceObject == source)
                {
                    this.undoStack.RemoveAt(i);

                    // We just changed the length of the array, so we need to go back one element
                    i--;
                }
            }

            // Scan the redo stack for the given object and delete any references to it.
            for (int i = 0; i < this.redoStack.Count; i++)
            {
                if (((IUndoable)this.redoStack[i]).SourceObject == source)
                {
                    this.redoStack.RemoveAt(i);

                    // We just changed the length of the array, so we need to go back one element
                    i--;
                }
            }
        }

        public bool StackTrace
        {
            get
            {
                return this.stackTrace;
            }
            set
            {
                this.stackTrace = value;
            }
        }

		public void Do(IUndoable action)
		{
			// A new action starts a new branch of history, so any redo entries would no longer fit
			// and are cleared.
			this.undoStack.Insert(0, action);	// Add it to the stack

            while ((this.stackDepth > 0) && (this.undoStack.Count >= this.stackDepth))
            {
                this.undoStack.RemoveAt(this.undoStack.Count - 1);
            }
            this.redoStack.Clear();

            if (this.stackTrace)
            {
                Trace.WriteLine("- - - - - - - - - - - - - - -");
                // Tracing reads SourceObject.GetType(), so an action with a null source fails here
                // when tracing is on.
                Trace.WriteLine("after Do(" + action.SequenceNumber.ToString() + " " + action.Description + ") - " + action.SourceObject.GetType().Name);
                this.TraceStacks();
            }
        }

		public IUndoable Undo()
		{
            // An empty undo list gives null, so callers can use the result directly or check
            // CanUndo first.
            if (this.undoStack.Count <= 0)
                return null;
            IUndoable action = this.undoStack[0] as IUndoable;
			this.undoStack.RemoveAt(0);
			// The undone action becomes the next one Redo will return, and the same depth limit
			// applies to the redo list.
			this.redoStack.Insert(0, action);	// Add it back to the stack

            while ((this.stackDepth > 0) && (this.redoStack.Count >= this.stackDepth))
            {
                this.redoStack.RemoveAt(this.redoStack.Count - 1);
            }

            if (this.stackTrace)
            {
                Trace.WriteLine("- - - - - - - - - - - - - - -");
                Trace.WriteLine("after Undo()");
                this.TraceStacks();
            }
            return action;
		}

        public IUndoable Redo()
        {
            if (this.redoStack.Count <= 0)
                return null;
            IUndoable action = this.redoStack[0] as IUndoable;
            this.redoStack.RemoveAt(0);
            // Moving the action back makes it the next one Undo will return, and the redo list is
            // not cleared.
            this.undoStack.Insert(0, action);	// Add it back to the stack

            while ((this.stackDepth > 0) && (this.undoStack.Count >= this.stackDepth))
            {
                this.undoStack.RemoveAt(this.undoStack.Count - 1);
            }

            if (this.stackTrace)
            {
                Trace.WriteLine("- - - - - - - - - - - - - - -");
                Trace.WriteLine("after Redo()");
                this.TraceStacks();
            }

            return action;
        }

        protected void TraceStacks()
        {
            // Entries are listed top first, as the next Undo or Redo would take them.
            Trace.WriteLine("Undo stack:");
            for (int i = 0; i < this.undoStack.Count; i++)
            {
                IUndoable action = this.undoStack[i] as IUndoable;
                if (action != null)
                    Trace.WriteLine("   " + action.SourceObject.GetType().Name + " - " + action.SequenceNumber.ToString() + " " + action.Description);
            }

            Trace.WriteLine("Redo stack:");
            for (int i = 0; i < this.redoStack.Count; i++)
            {
                IUndoable action = this.redoStack[i] as IUndoable;
                if (action != null)
                    Trace.WriteLine("   " + action.SourceObject.GetType().Name + " - " + action.SequenceNumber.ToString() + " " + action.Description);
            }
        }
    }
}
