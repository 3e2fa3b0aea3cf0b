/*
 * Pairs a list of IItem entries with an enItemActionType. Both are fixed at construction and
 * exposed through getter-only properties.
 */
using System.Collections.Generic;
using Hierarchy;

namespace QUAVIREX.Shared.Controls
{
    public class BufferContent
    {
        private List<IItem> _bufferItems;
        private enItemActionType _type;

        public BufferContent(List<IItem> bufferItems, enItemActionType type)
        {
            // Fills a new list instead of keeping the caller's list, so later adds or removes on
            // the argument don't change this buffer. BufferItems still returns this internal list,
            // so callers can change it.
            this._bufferItems = new List<IItem>();
            this._bufferItems.AddRange(bufferItems);
            this._type = type;
        }


        public List<IItem> BufferItems
        {
            get { return this._bufferItems; }
        }

        public enItemActionType Type
        {
            get { return this._type; }
        }
    }
}
