/*
 * Lists drag-and-drop kinds; its one member, BlockFromLibrary, is zero.
 */
namespace DASY.UI.Blocks
{
    internal enum DragDropType
    {
        BlockFromLibrary = 0,
    }
}
