/*
 * Event data for an edit of one list-view field: the item, the column, the field type, an optional
 * item list, and the old and new texts with their positions in that list. Handlers can set Cancel
 * or replace NewValue.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DASY.UI.Controls
{
#pragma warning disable 1591
    internal class AfterFieldEditEventArgs
    {
        public AfterFieldEditEventArgs(ListViewItem listViewItem, int column, MyListView.FieldType fieldType,
                                       IList<string> fieldItems, string oldValue, string newValue)
        {
            this.Item = listViewItem;
            this.Column = column;
            this.FieldType = fieldType;
            this.FieldItems = fieldItems;
            this.OldValue = oldValue;
            // The index is -1 when there is no item list or the text is not in it; NewValueIndex
            // is computed only here, so a later change to NewValue does not update it.
            this.OldValueIndex = this.FieldItems != null ? this.FieldItems.IndexOf(oldValue) : -1;
            this.NewValue = newValue;
            this.NewValueIndex = this.FieldItems != null ? this.FieldItems.IndexOf(newValue) : -1;
            this.Cancel = false;
        }

        public bool Cancel { get; set; }

        public int Column { get; private set; }

        public IList<string> FieldItems { get; private set; }

        public MyListView.FieldType FieldType { get; private set; }

        public ListViewItem Item { get; private set; }

        public string NewValue { get; set; }

        public int NewValueIndex { get; private set; }

        public string OldValue { get; private set; }

        public int OldValueIndex { get; private set; }
    }
#pragma warning restore 1591
}
