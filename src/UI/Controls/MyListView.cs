/*
 * Extends ListView with column sorting and in-place cell editing. A header click sorts by that
 * column through a nested comparer, and a second click on the same column reverses the order. When
 * EditInPlace is on, a double-click over a cell raises BeforeFieldEdit to choose a text box, a
 * drop-down list or no editor. That control is placed over the cell on the form, and the form's
 * accept and cancel buttons are taken away meanwhile. Focus loss, Enter, Escape or scrolling ends
 * the edit; this raises AfterFieldEdit, writes the value and resorts the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DASY.UI.Controls
{
    class MyListView : ListView
    {
        #region Public Types

        /// <summary>
        /// None suppresses editing of the cell; TextBox is also the default when no BeforeFieldEdit
        /// handler is attached.
        /// </summary>
        public enum FieldType
        {
            None = -1,
            TextBox = 0,
            ComboBox = 1,
        }

        public delegate void AfterFieldEditEventHandler(object sender, AfterFieldEditEventArgs e);
        
        public delegate void BeforeFieldEditEventHandler(object sender, BeforeFieldEditEventArgs e);

        #endregion

        #region Private Constants

        /// <summary>
        /// Win32 message ids for horizontal scrolling, vertical scrolling and a left-button
        /// double-click, checked in WndProc.
        /// </summary>
        private const int WM_HSCROLL = 0x0114;
        private const int WM_LBUTTONDBLCLK = 0x0203;
        private const int WM_VSCROLL = 0x0115;

        #endregion

        #region Private Member Variables

        private readonly MyListViewSorter sorter;
        /// <summary>
        /// These hold the form's own buttons while an editor is open; they are put back and cleared
        /// when the edit ends.
        /// </summary>
        private IButtonControl acceptButton;
        private IButtonControl cancelButton;
        /// <summary>
        /// Set by Escape, by an unchosen drop-down, or by an AfterFieldEdit handler's Cancel; reset
        /// at the end of every edit.
        /// </summary>
        private bool cancelFieldEdit;
        /// <summary>
        /// True from the second press of a double-click until the button is released; OnItemChecked
        /// reads it.
        /// </summary>
        private bool doubleClicking;
        /// <summary>
        /// The editor currently on the form, or null when no edit is open. Its Tag holds the
        /// BeforeFieldEditEventArgs it was opened with.
        /// </summary>
        private Control editInPlaceControl;
        private ListViewItem editInPlaceItem;
        private int sortByColumn;
        /// <summary>
        /// Column of the cell under edit, or -1 when no edit is open.
        /// </summary>
        private int column = -1;
        private bool sorted = true;

        #endregion

        #region Public Events

        public event AfterFieldEditEventHandler AfterFieldEdit;

        public event BeforeFieldEditEventHandler BeforeFieldEdit;

        public event EventHandler Scroll;

        #endregion

        #region Public Properties

        public bool EditInPlace { get; set; }

        /// <summary>
        /// Setting the property always resorts, even to the same value, and it keeps the comparer's
        /// column in step.
        /// </summary>
        public int SortByColumn
        {
            get
            {
                return this.sortByColumn;
            }
            set
            {
                this.sortByColumn = value;
                this.sorter.Column = value;
                this.Sort();
            }
        }        

        /// <summary>
        /// False detaches the comparer from the list; true attaches it again.
        /// </summary>
        public bool Sorted
        {
            get
            {
                return this.sorted;
            }
            set
            {
                if (this.sorted == value)
                {
                    return;
                }

                this.sorted = value;
                this.ListViewItemSorter = this.sorted ? this.sorter : null;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The comparer starts on column 0, the default of sortByColumn, in ascending order.
        /// </summary>
        public MyListView()
        {
            this.EditInPlace = false;
            this.MouseDoubleClick += this.OnMouseDoubleClick;
            this.ColumnClick += this.OnColumnHeaderClick;

            this.sorter = new MyListViewSorter(this.SortByColumn);
            this.ListViewItemSorter = this.sorter;
            this.Sorted = true;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The native handle must exist before the "explorer" theme can be applied through uxtheme,
        /// so base.InitLayout runs first.
        /// </summary>
        protected override void InitLayout()
        {
            base.InitLayout();
            SetWindowTheme(this.Handle, "explorer", null);
        }

        /// <summary>
        /// Mono's list toggles the check box of a double-clicked item without the
        /// WM_LBUTTONDBLCLK message that WndProc holds back, so a check change from a second
        /// press until the button is released is undone.
        /// </summary>
        protected override void OnItemChecked(ItemCheckedEventArgs e)
        {
            if (this.doubleClicking)
            {
                this.doubleClicking = false;
                e.Item.Checked = !e.Item.Checked;
                this.doubleClicking = true;
                return;
            }

            base.OnItemChecked(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            this.doubleClicking = e.Clicks > 1;
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            this.doubleClicking = false;
            base.OnMouseUp(e);
        }

        /// <summary>
        /// The double-click message is consumed here rather than passed to the native control.
        /// Instead, the MouseDoubleClick event is raised at the cursor's client position, which
        /// reaches the handler subscribed in the constructor. Scroll messages are processed
        /// normally first, and only then is OnScroll called.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_LBUTTONDBLCLK)
            {
                var point = this.PointToClient(Cursor.Position);
                this.OnMouseDoubleClick(new MouseEventArgs(MouseButtons.Left, 2, point.X, point.Y, 0));
                return;
            }

            base.WndProc(ref m);

            if (m.Msg == WM_HSCROLL || m.Msg == WM_VSCROLL)
            {
                this.OnScroll();
            }
        }

        #endregion

        #region Private Methods

        [DllImport("uxtheme", CharSet = CharSet.Unicode)]
        private static extern int SetWindowTheme(
            IntPtr hWnd,
            string textSubAppName,
            string textSubIdList);
        
        /// <summary>
        /// Returns the column whose right edge is at or beyond x, or -1 past the last column; x is
        /// measured from the left edge of the rows, so the caller removes the horizontal scroll.
        /// </summary>
        private int GetColumnAt(int x)
        {
            // Example: with column widths 100 and 80, x=150 gives 1 and x=100 gives 0, because a
            // shared edge belongs to the left column. x=200 gives -1.
            int totalColumnsWidth = 0;

            foreach (ColumnHeader columnHeader in this.Columns)
            {
                totalColumnsWidth += columnHeader.Width;
                if (x <= totalColumnsWidth)
                {
                    return this.Columns.IndexOf(columnHeader);
                }
            }

            return -1;
        }

        /// <summary>
        /// Clicking the current column flips the order before the resort; clicking another column
        /// keeps the current direction.
        /// </summary>
        private void OnColumnHeaderClick(object sender, ColumnClickEventArgs e)
        {
            if (this.SortByColumn == e.Column)
            {
                this.sorter.Invert();
            }

            this.SortByColumn = e.Column;
        }

        /// <summary>
        /// Only the text box uses this handler. Selecting the list takes focus from the editor,
        /// whose LostFocus then commits the edit; Escape marks it cancelled first.
        /// </summary>
        private void OnFieldKeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.Select();
            }
            else if (e.KeyCode == Keys.Escape)
            {
                this.cancelFieldEdit = true;
                this.Select();
            }
        }

        /// <summary>
        /// Commits or discards the edit, then restores the form's accept/cancel buttons taken away
        /// while editing.
        /// </summary>
        private void OnFieldLostFocus(object sender, EventArgs e)
        {
            if (this.editInPlaceControl != null)
            {
                if (this.editInPlaceItem != null)
                {
                    var newValue = this.editInPlaceControl.Text;
                    // A drop-down list left without a choice keeps the cell's value.
                    if (this.editInPlaceControl is ComboBox comboBox && comboBox.SelectedIndex == -1)
                    {
                        this.cancelFieldEdit = true;
                    }
                    if (this.AfterFieldEdit != null && !this.cancelFieldEdit)
                    {
                        // The Tag carries the args given when the editor opened, so the handler
                        // sees the same field type and items.
                        var beforeFieldArgs = (BeforeFieldEditEventArgs)this.editInPlaceControl.Tag;
                        var oldValue = this.editInPlaceItem.SubItems[this.column].Text;
                        var afterFieldArgs = new AfterFieldEditEventArgs(
                            this.editInPlaceItem,
                            this.column,
                            beforeFieldArgs.FieldType,
                            beforeFieldArgs.FieldItems,
                            oldValue,
                            newValue);
                        
                        // The handler may change NewValue or set Cancel, and its choice decides
                        // what is written below.
                        this.AfterFieldEdit(this, afterFieldArgs);
                        this.cancelFieldEdit = afterFieldArgs.Cancel;
                        newValue = afterFieldArgs.NewValue;
                    }
                    
                    if (!this.cancelFieldEdit)
                    {
                        this.editInPlaceItem.SubItems[this.column].Text = newValue;
                    }

                    this.editInPlaceItem = null;
                }

                // Disposing removes the editor from the form, so one editor exists at a time.
                this.editInPlaceControl.Dispose();
                this.editInPlaceControl = null;
            }

            var form = this.FindForm();
            if (form != null)
            {
                form.AcceptButton = this.acceptButton;
                form.CancelButton = this.cancelButton;
            }

            this.cancelFieldEdit = false;
            this.acceptButton = null;
            this.cancelButton = null;
            this.column = -1;
            // Resorting after every edit can move the edited row to a new position.
            this.Sort();
        }

        private void OnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (!this.EditInPlace)
            {
                return;
            }

            // The edited item is the one under the cursor, and the editor is placed on its row.
            if (this.SelectedItems.Count == 0)
            {
                return;
            }

            var form = this.FindForm();
            if (form == null)
            {
                return;
            }

            this.cancelFieldEdit = false;
            var listViewItem = this.GetItemAt(e.X, e.Y);
            if (listViewItem == null)
            {
                return;
            }

            // Bounds.Left shifts with horizontal scrolling, so subtracting it measures x from the
            // rows' left edge. A row without that sub-item cannot be edited.
            this.column = this.GetColumnAt(e.X - listViewItem.Bounds.Left);
            if (this.column == -1 || listViewItem.SubItems.Count <= this.column)
            {
                return;
            }

            this.editInPlaceItem = listViewItem;
            // The editor is added to the form, not to the list, so the list's position is
            // converted into form client coordinates.
            var listViewPoint = form.PointToClient(this.Parent.PointToScreen(this.Location));
            var rect = this.GetItemRect(listViewItem.Index);
            
            int columnLeft = 0;
            // The editor's left edge is the sum of the preceding column widths plus 2. Example:
            // with widths 100 and 80, editing column 2 starts at 182 from the row's left.
            foreach (ColumnHeader current in this.Columns.Cast<ColumnHeader>().Where((c) => c.Index < this.column))
            {
                columnLeft += current.Width;
            }

            columnLeft += 2;

            Point location = new Point(columnLeft + rect.Left + listViewPoint.X, rect.Top + listViewPoint.Y);
            var size = new Size(this.Columns[this.column].Width, rect.Height);

            FieldType fieldType;
            IList<string> fieldItems;
            // The args are built even when nobody handles BeforeFieldEdit, because the editor's
            // Tag and AfterFieldEdit both read them.
            var beforeFieldArgs = new BeforeFieldEditEventArgs(this.editInPlaceItem, this.column);

            if (this.BeforeFieldEdit != null)
            {
                this.BeforeFieldEdit(this, beforeFieldArgs);
                fieldType = beforeFieldArgs.FieldType;
                fieldItems = beforeFieldArgs.FieldItems;
            }
            else
            {
                fieldType = FieldType.TextBox;
                fieldItems = null;
            }

            switch (fieldType)
            {
                case FieldType.None:
                    return;
                case FieldType.TextBox:
                    this.ShowTextBoxEditField(location, size, beforeFieldArgs);
                    return;
                case FieldType.ComboBox:
                    // A drop-down without items would offer no choice, so no editor opens.
                    if (fieldItems == null || fieldItems.Count == 0)
                    {
                        return;
                    }

                    this.ShowComboBoxEditField(location, size, beforeFieldArgs);
                    return;
            }            
        }

        /// <summary>
        /// The editor sits at fixed form coordinates and would stay behind while the rows move, so
        /// scrolling ends the edit first. The edit is kept unless cancelled by other means.
        /// </summary>
        private void OnScroll()
        {
            if (this.editInPlaceControl != null)
            {
                this.OnFieldLostFocus(this, EventArgs.Empty);
            }
            if (this.Scroll != null)
            {
                this.Scroll(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// DropDownList allows only the given items. The cell's text is preselected when it is one
        /// of them; otherwise nothing is selected, and leaving the editor keeps the old value. No
        /// KeyUp handler is attached, so only focus loss or scrolling ends this edit.
        /// </summary>
        private void ShowComboBoxEditField(Point location, Size size, BeforeFieldEditEventArgs args)
        {
            var text = this.editInPlaceItem.SubItems[this.column].Text;
            var fieldItems = args.FieldItems;            
            var form = this.FindForm();
            if (form == null)
            {
                return;
            }

            var comboBox = new ComboBox
            {
                Location = location,
                Size = size,
                DropDownStyle = ComboBoxStyle.DropDownList,
                Tag = args
            };
            
            comboBox.Items.Clear();
            var itemsList = new List<object>(fieldItems);
            comboBox.Items.AddRange(itemsList.ToArray());
            var index = fieldItems.ToList().IndexOf(text);
            if (index != -1)
            {
                comboBox.SelectedIndex = index;
            }
           
            comboBox.LostFocus += this.OnFieldLostFocus;
            form.Controls.Add(comboBox);
            comboBox.BringToFront();
            comboBox.Select();
            this.editInPlaceControl = comboBox;
            // The form's buttons are removed while editing so that Enter and Escape in the editor
            // do not close a dialog.
            this.acceptButton = form.AcceptButton;
            this.cancelButton = form.CancelButton;
            form.AcceptButton = null;
            form.CancelButton = null;
        }

        /// <summary>
        /// The whole text is selected so that typing replaces the cell's value. The Enter and
        /// Escape handling applies only to this editor.
        /// </summary>
        private void ShowTextBoxEditField(Point location, Size size, BeforeFieldEditEventArgs args)
        {
            var text = this.editInPlaceItem.SubItems[this.column].Text;            
            var form = this.FindForm();
            if (form == null)
            {
                return;
            }

            var textBox = new TextBox
            {
                Text = text,
                Location = location,
                Size = size,
                BorderStyle = BorderStyle.FixedSingle,
                Tag = args
            };
            
            textBox.LostFocus += this.OnFieldLostFocus;
            textBox.KeyUp += this.OnFieldKeyUp;
            form.Controls.Add(textBox);
            textBox.BringToFront();
            textBox.Select();
            textBox.SelectAll();
            this.editInPlaceControl = textBox;
            this.acceptButton = form.AcceptButton;
            this.cancelButton = form.CancelButton;
            form.AcceptButton = null;
            form.CancelButton = null;
        }

        #endregion        

        #region Private Nested Classes

        /// <summary>
        /// Orders rows by one column's text. Numbers are compared by value, and texts that share a
        /// prefix before trailing digits are compared by those digits. Everything else is compared
        /// ordinally.
        /// </summary>
        private class MyListViewSorter : System.Collections.IComparer
        {
            #region Private Member Variables

            private bool inverse;

            #endregion

            #region Public Properties

            public int Column { get; set; }

            #endregion

            #region Constructors

            public MyListViewSorter(int column)
            {
                this.inverse = false;
                this.Column = column;
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// IComparer implementation.
            /// </summary>
            public int Compare(object x, object y)
            {
                // Anything other than two list items compares as equal.
                if (!(x is ListViewItem) || !(y is ListViewItem))
                {
                    return 0;
                }

                int result;

                // A row without this column's sub-item sorts as an empty text.
                string stringX = ((ListViewItem)x).SubItems.Count > this.Column ? ((ListViewItem)x).SubItems[this.Column].Text : string.Empty;
                string stringY = ((ListViewItem)y).SubItems.Count > this.Column ? ((ListViewItem)y).SubItems[this.Column].Text : string.Empty;

                double valueX;
                bool numberX = double.TryParse(stringX, out valueX);

                double valueY;
                bool numberY = double.TryParse(stringY, out valueY);

                bool number = numberX && numberY;
                if (!number)
                {
                    // Стринговое со стринговым.
                    int trailingDigits = 0;                                    
                    for (int i = stringX.Length - 1; i >= 0; i--)
                    {
                        if (!char.IsNumber(stringX[i]))
                        {
                            break;
                        }

                        trailingDigits++;
                    }

                    // Example: "Item 9" against "Item 10". The trailing digit count of X (1) gives
                    // the prefix "Item ". Because the prefixes match, 9 is compared with 10, so
                    // "Item 9" sorts first, whereas an ordinal comparison would put "Item 10"
                    // first.
                    if (trailingDigits > 0)
                    {
                        int posX = stringX.Length - trailingDigits;
                        if (stringX.Length > posX && stringY.Length > posX && string.CompareOrdinal(stringX.Substring(0, posX), stringY.Substring(0, posX)) == 0)
                        {
                            numberX = double.TryParse(stringX.Substring(posX), out valueX);
                            numberY = double.TryParse(stringY.Substring(posX), out valueY);
                            if (numberX && numberY)
                            {
                                number = true;
                            }
                        }
                    }                    
                }

                if (number)
                {
                    // Числовое с числовым.
                    double difference = valueX - valueY;
                    // Values closer than ZeroAccuracy count as equal.
                    if (Math.Abs(difference) < Global.ZeroAccuracy)
                    {
                        result = 0;
                    }
                    else if (difference > 0)
                    {
                        result = 1;
                    }
                    else
                    {
                        result = -1;
                    }
                }
                else
                {
                    // A pair where only one side is numeric also falls through to this ordinal
                    // comparison.
                    result = string.CompareOrdinal(stringX, stringY);
                }

                return this.inverse ? -result : result;
            }

            /// <summary>
            /// Only flips the direction; the rows are reordered when SortByColumn is set next.
            /// </summary>
            public void Invert()
            {
                this.inverse = !this.inverse;
            }

            #endregion
        }

        #endregion
    }
}
