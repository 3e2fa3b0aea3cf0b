/*
 * Builds a new ModalContainer named "Unassigned Modal" with ID -1 and a fixed Guid on each call,
 * and exposes a constant image index.
 */
using ImageAccess;
using System;

namespace Hierarchy
{
    public class UnassignedModalContainer
    {
        public static ModalContainer GetContainer(IItem parent)
        {
            return new ModalContainer("Unassigned Modal", " ", -1, new Guid( 1, 0, 0, new byte[8] ), parent, 0);
        }

        public int ImageIndex
        {
            get
            {
                return 85;
            }
        }
    }
}
