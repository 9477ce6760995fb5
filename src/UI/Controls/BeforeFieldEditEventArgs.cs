/*
 * Carries the list view item and column about to be edited. The editor defaults to a text box, and
 * handlers may change the field type and supply FieldItems.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace DASY.UI.Controls
{
    class BeforeFieldEditEventArgs
    {
        public BeforeFieldEditEventArgs(ListViewItem listViewItem, int column)
        {
            Item = listViewItem;
            Column = column;
            FieldType = MyListView.FieldType.TextBox;
        }

        public int Column { get; private set; }
        public IList<string> FieldItems { get; set; }
        public MyListView.FieldType FieldType { get; set; }
        public ListViewItem Item { get; private set; }
    }
}
