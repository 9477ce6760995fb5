/*
 * Moves a group of blocks and their connections through the Windows clipboard, using a data format
 * named after this type's full name. CopyToClipboard places the object on the clipboard only when
 * it passes the serializability check. GetFromClipboard reads the object back and asks each
 * connection to relink itself to the deserialized blocks. It returns null if no data is present or
 * any relink fails.
 */
namespace DASY
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;

    using DASY.Blocks;

    [Serializable]
    class ClipboardData
    {
        public List<Block> Blocks { get; set; }

        public List<Connection> Connections { get; set; }

        public static bool ClipboardHasData()
        {
            var clipboardDataFormat = typeof(ClipboardData).FullName;
            return Clipboard.ContainsData(clipboardDataFormat);
        }

        public static ClipboardData GetFromClipboard()
        {
            ClipboardData data = null;
            var dataObject = Clipboard.GetDataObject();
            var clipboardDataFormat = typeof(ClipboardData).FullName;
            if (dataObject != null && dataObject.GetDataPresent(clipboardDataFormat))
            {
                data = (ClipboardData)dataObject.GetData(clipboardDataFormat);
            }

            // All stops at the first connection that fails to relink; an empty connection list
            // passes.
            if (data == null || !data.Connections.All(c => c.RestoreAfterDeserialization(data.Blocks)))
            {
                return null;
            }

            return data;
        }

        public void CopyToClipboard()
        {
            if (!Global.IsSerializable(this))
            {
                return;
            }

            var format = DataFormats.GetFormat(typeof(ClipboardData).FullName);
            var dataObject = new DataObject();
            // The false argument stores the object in this format only, without automatic
            // conversion to other formats.
            dataObject.SetData(format.Name, false, this);

            Clipboard.Clear();
            // Passing false means the data is not kept on the clipboard after the application
            // exits.
            Clipboard.SetDataObject(dataObject, false);
        }
    }
}
