using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections;

namespace DASY.UI.Controls
{
    /// <summary>
    /// Derived Control from TreeView to use Vista Style Explorer.
    /// </summary>
    internal class MyTreeView : TreeView
    {
        /// <summary>
        /// Win API to use Vista Explorer Style
        /// </summary>
        [DllImport("uxtheme", CharSet = CharSet.Unicode)]
        private extern static Int32 SetWindowTheme(IntPtr hwnd,
                                                   String textSubAppName,
                                                   String textSubIdList);

        /// <summary>
        /// Default constructor, applies the explorer theme and sorts the nodes.
        /// </summary>
        public MyTreeView()
        {
            // Reading Handle forces the window handle to be created in the constructor, so the
            // theme is applied at once.
            MyTreeView.SetWindowTheme(this.Handle, "explorer", null);

            this.TreeViewNodeSorter = new MyNodeSorter();
            this.Sorted = true;
        }

        /// <summary>
        /// Nodes that carry a Tag sort before nodes without one. Ties are broken by ordinal text,
        /// which is case-sensitive, so "Zeta" sorts before "alpha". Arguments that are not
        /// TreeNodes compare equal.
        /// </summary>
        private class MyNodeSorter : IComparer
        {
            public int Compare(object x, object y)
            {
                TreeNode tx = x as TreeNode;
                TreeNode ty = y as TreeNode;
                if (tx == null || ty == null)
                {
                    return 0;
                }

                if (tx.Tag == null && ty.Tag != null)
                {
                    return 1;
                }

                if (tx.Tag != null && ty.Tag == null)
                {
                    return -1;
                }

                return string.CompareOrdinal(tx.Text, ty.Text);
            }
        }
    }
}
