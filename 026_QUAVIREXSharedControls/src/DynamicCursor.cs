/*
 * Plain record of public fields with no behaviour. Only fade starts nonzero, at 1.
 */
namespace QUAVIREX.Shared.Controls
{
    internal class DynamicCursor
    {
        public DynamicCursorType type;
        public int iSet;
        public object xCoord;
        public float ht;
        public Cursor cur;
        public float fade = 1f;
    }
}
