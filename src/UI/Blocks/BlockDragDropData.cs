/*
 * Pairs a drag-and-drop kind with its payload, both fixed at construction. Data is an untyped
 * object, so a receiver must cast it, and Type tells which kind of drag this is.
 */
using System;

namespace DASY.UI.Blocks
{
    class BlockDragDropData
    {
        #region Private Member Variables

        private readonly object data;

        private readonly DragDropType type;

        #endregion

        #region Public Properties

        public object Data
        {
            get
            {
                return this.data;
            }
        }

        public DragDropType Type
        {
            get
            {
                return this.type;
            }
        }

        #endregion

        #region Constructors

        public BlockDragDropData(DragDropType type, object data)
        {
            this.type = type;
            this.data = data;
        }

        #endregion
    }
}
