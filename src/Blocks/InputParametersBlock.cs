/*
 * Defines a block named "Input" of type "Input Parameters". Its Parameters are whatever
 * RightParameters returns, and Edit opens the block's dialog modally, then disposes it once the
 * dialog closes.
 */
using System;
using System.Collections.Generic;

using DASY.UI.Blocks;

namespace DASY.Blocks
{
    [Serializable]
    class InputParametersBlock : Block
    {
        #region Private Constants

        private const string DefaultName = "Input";

        #endregion

        #region Public Constants

        public const string Type = "Input Parameters";

        #endregion

        #region Public Properties

        /// <summary>
        /// Overridden so that code asking any block for its Parameters receives this block's
        /// right-side parameter list.
        /// </summary>
        public override List<Parameter> Parameters
        {
            get
            {
                return this.RightParameters;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Every instance gets the same fixed name; no counter is used.
        /// </summary>
        public InputParametersBlock()
            : base(DefaultName, string.Empty)
        {
        }

        #endregion

        #region Protected Properties

        protected override string BlockType
        {
            get
            {
                return Type;
            }
        }

        #endregion

        #region Public Methods

        public override void Edit()
        {
            var dialog = new InputParametersBlockDialog(this);
            dialog.ShowDialog();
            dialog.Dispose();
        }

        #endregion
    }
}
