/*
 * Block whose type string is "Output Parameters", created with the name "Output" and no text. It
 * exposes only its left-side parameters and opens a modal dialog for editing.
 */
using DASY.UI.Blocks;
using System;
using System.Collections.Generic;

namespace DASY.Blocks
{
    /// <summary>Output parameters block.</summary>
    [Serializable]
    class OutputParametersBlock : Block
    {
        #region Constants
        /// <summary>Block type.</summary>
        public const string Type = "Output Parameters";

        /// <summary>Block default name.</summary>
        private const string DefaultName = "Output";
        #endregion

        #region .ctors
        /// <summary>Constructor.</summary>
        public OutputParametersBlock()
            : base(DefaultName, string.Empty)
        {
            /* NOP */
        }
        #endregion

        #region Properties
        /// <summary>Block parameters.</summary>
        public override List<Parameter> Parameters
        {
            get
            {
                // Returns the live left list itself rather than a new concatenation, so Copy and
                // AfterDeserialization handle only left parameters, and callers can change the
                // list directly.
                return LeftParameters;
            }
        }

        /// <summary>Block type.</summary>
        protected override string BlockType
        {
            get
            {
                return Type;
            }
        }
        #endregion

        #region Methods
        /// <summary>Edit block.</summary>
        public override void Edit()
        {
            // The dialog is disposed once the modal ShowDialog returns; its result is not checked
            // here.
            OutputParametersBlockDialog dialog = new OutputParametersBlockDialog(this);
            dialog.ShowDialog();
            dialog.Dispose();
        }
        #endregion
    }
}
