/*
 * Wraps a list of IItem entries as Context, set once in the constructor; unlike BufferContent, it
 * stores the caller's list reference as given.
 */
using System.Collections.Generic;
using Hierarchy;
using QUAVIREX.Shared.Controls;

namespace QUAVIREX.Shared.Controls
{
    public class DragDropInfo
    {
        public List<IItem> Context { get; private set; }

        public DragDropInfo(List<IItem> context)
        {
            Context = context;
        }
    }
}
