using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DASY.UI.Controls
{
	/// <summary>Implementation of command linkfor using in GUI (e.g. for TaskDialogs).</summary>
	internal class CommandLink : Button
	{
		/// <summary>Command link BM message type.</summary>
		private const uint BCM_SETNOTE = 0x1609;

		/// <summary>Command link style.</summary>
		private const int BS_COMMANDLINK = 0xE;

		/// <summary>Note on command link.</summary>
		private string note;


		/// <summary>Constructor for command link.</summary>
		public CommandLink()
			: base()
		{
			// The system flat style makes the native button draw itself, which the command link
			// style needs.
			base.FlatStyle = FlatStyle.System;
			this.note = String.Empty;
		}

		#region Properties

		/// <summary>Note on command link.</summary>
		public string Note
		{
			get
			{
				return this.note;
			}
			set
			{
				this.note = value;
				// Reading Handle creates the native window if it does not exist yet, so the note
				// is sent as soon as it is set.
				this.SetNote(this.note);
			}
		}

		#endregion


		#region Methods

		/// <summary>Set BS_COMMANDLINK flag when creating control.</summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// OR-ing the style into the base flags keeps the rest of the button's styles.
				cp.Style |= BS_COMMANDLINK;
				return cp;
			}
		}

		/// <summary>Set a note text for command link.</summary>
		/// <param name="noteText">Note text</param>
		private void SetNote(string noteText)
		{
			// we set the text as an lParam of type string and wParam to 0 when calling this message
			SendMessage(new HandleRef(this, this.Handle), CommandLink.BCM_SETNOTE, IntPtr.Zero, noteText);
		}

		/// <summary>Send message to Windows control.</summary>
		/// <param name="hWnd">Handle of destination window</param>
		/// <param name="msg">Message</param>
		/// <param name="wParam">First parameter</param>
		/// <param name="lParam">Second parameter</param>
		/// <returns>Result</returns>
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr SendMessage(HandleRef hWnd, uint msg, IntPtr wParam, string lParam);

		#endregion
	}
}
