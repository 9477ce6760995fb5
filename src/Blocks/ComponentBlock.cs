/*
 * Defines a block of type "Component" that keeps a list of relation strings alongside what the
 * base Block holds. Each new instance takes its name from a shared static counter, and Edit opens
 * a modal dialog on the block. ToXml adds a Relations element to the base element, with one
 * Relation child per string. FromXml first lets the base load, then rebuilds the list from those
 * children.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;

using DASY.UI.Blocks;

namespace DASY.Blocks
{
    [Serializable]
    class ComponentBlock : Block
    {
        #region Private Member Variables

        /// <summary>
        /// Relations returns this same list rather than a copy, so whatever is changed through the
        /// property is exactly what ToXml writes.
        /// </summary>
        private readonly List<string> relations = new List<string>();

        #endregion

        #region Public Constants

        public const string Type = "Component";

        #endregion

        #region Private Static Variables

        /// <summary>
        /// Only the constructor changes this counter, and all instances share it: the first block
        /// is named "Component 1", the next "Component 2", and so on.
        /// </summary>
        private static int componentNum = 1;

        #endregion

        #region Public Properties

        public List<string> Relations
        {
            get
            {
                return this.relations;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The post-increment builds the name from the current value and then advances the counter
        /// for the next instance.
        /// </summary>
        public ComponentBlock()
            : base((Type + " " + componentNum++), string.Empty)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// ShowDialog blocks until the dialog closes, so the dialog is disposed only after the user
        /// has finished editing.
        /// </summary>
        public override void Edit()
        {
            var dialog = new ComponentBlockDialog(this);
            dialog.ShowDialog();
            dialog.Dispose();
        }

        /// <summary>
        /// An empty list still writes an empty Relations element, and the relations keep their list
        /// order.
        /// </summary>
        public override XElement ToXml()
        {
            var blockElement = base.ToXml();
            var xmlRelations = new XElement("Relations");            
            this.relations.ForEach(
                (r) => xmlRelations.Add(new XElement(
                    "Relation",
                    r)));

            blockElement.Add(xmlRelations);
            return blockElement;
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

        #region Protected Methods

        /// <summary>
        /// The base data must load first; if it fails, no relation is read.
        /// </summary>
        protected override bool FromXml(XElement blockElement, IList<Parameter> parameters)
        {
            if (!base.FromXml(blockElement, parameters))
            {
                return false;
            }

            // The list is cleared so that loading into an existing block replaces its relations
            // instead of appending to them.
            this.relations.Clear();
            var xmlRelations = blockElement.Element("Relations");
            // A file without a Relations element loads as a component with no relations, and the
            // load still succeeds.
            if (xmlRelations != null)
            {
                foreach (var element in xmlRelations.Elements("Relation"))
                {
                    var text = Xml.GetString(element, null);
                    if (text == null)
                    {
                        // The error is reported and loading stops, but the relations already read
                        // in this loop stay in the list.
                        Global.Error("XML error", string.Format("Can not read relation for component block:\n{0}", this.Name), true);                        
                        return false;
                    }

                    this.relations.Add(text);
                }
            }

            return true;
        }

        #endregion
    }
}
