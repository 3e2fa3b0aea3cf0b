/*
 * Pairs a source item with its own list of filter definitions. The constructor copies the given
 * entries into a new list, so later adds or removes on the caller's list do not affect it.
 */
using System.Collections.Generic;
using ImageAccess;
using Hierarchy;

namespace QUAVIREX.Shared.Controls
{
    public class FilterBufferContent
    {
        private List<FilterDefinition> _bufferItems;
        private IItem _sourceItem;

        public FilterBufferContent(IItem sourceItem, List<FilterDefinition> bufferItems)
        {
            _sourceItem = sourceItem;
            _bufferItems = new List<FilterDefinition>();
            _bufferItems.AddRange(bufferItems);
        }

        public List<FilterDefinition> BufferItems { get { return _bufferItems; } }

        public IItem SourceItem { get { return _sourceItem; } }
    }
}
