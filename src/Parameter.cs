/*
 * Holds one named value with units, description, display and known flags and optional limits,
 * identified by a GUID string. CreateFromXml and ToXml use the same element names, so a parameter
 * round-trips through XML. Copy gives a duplicate a new UID and records the source UID in
 * CopiedFromParameter. The owning block is held in a NonSerialized field and is null after binary
 * deserialization until set again.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using DASY.Blocks;

namespace DASY
{
    [Serializable]
    internal class Parameter
    {
        #region Constructors

        /// <summary>
        /// Every new parameter gets a fresh GUID, which CreateFromXml then replaces with the stored
        /// UID. MinValue and MaxValue stay 0 and limits are off.
        /// </summary>
        public Parameter(String name)
        {
            UID = Guid.NewGuid().ToString();
            Name = name;
            Value = 0;
            Units = String.Empty;
            Description = String.Empty;
            ShowInBlock = true;
            IsKnown = false;
            HasLimits = false;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Backed by a NonSerialized field, so serialization does not carry the owning block along.
        /// </summary>
        public Block Block
        {
            get { return block; }
            set { block = value; }
        }

        public String CopiedFromParameter { get; private set; }

        public string Description { get; set; }

        public bool HasLimits { get; set; }

        public bool IsKnown { get; set; }

        public double MaxValue { get; set; }

        public double MinValue { get; set; }

        public String Name { get; set; }

        public bool ShowInBlock { get; set; }

        public String UID { get; set; }

        public String Units { get; set; }

        public double Value { get; set; }
        
        #endregion

        #region Public methods

        public static Parameter CreateFromXml(XElement parameterElement)
        {
            var name = Xml.GetString(parameterElement.Attribute("Name"), null);

            // Only a null name is rejected here, so an empty name attribute passes through to the
            // constructor.
            if (name == null)
            {
                Global.Error("XML error", "Parameter name can not be empty.", true);
                return null;
            }

            var uid = Xml.GetString(parameterElement.Attribute("UID"), null);

            // Unlike the name, the UID must also be non-empty, because connections find parameters
            // by UID.
            if (String.IsNullOrEmpty(uid))
            {
                Global.Error("XML error", "Parameter must have UID.", true);
                return null;
            }

            // Child values are found with Descendants, so the first matching element at any depth
            // counts, not only direct children.
            var parameter = new Parameter(name)
            {
                UID = uid,
                Value = Xml.GetDouble(parameterElement.Descendants("Value").FirstOrDefault(), 0),
                Units = Xml.GetString(parameterElement.Descendants("Units").FirstOrDefault(), String.Empty),
                Description = Xml.GetString(parameterElement.Descendants("Description").FirstOrDefault(), String.Empty),
                ShowInBlock = Xml.GetBool(parameterElement.Descendants("ShowInBlock").FirstOrDefault(), true),
                IsKnown = Xml.GetBool(parameterElement.Descendants("IsKnown").FirstOrDefault(), false),
                CopiedFromParameter = Xml.GetString(parameterElement.Descendants("CopiedFromParameter").FirstOrDefault(), null),
                HasLimits = Xml.GetBool(parameterElement.Descendants("HasLimits").FirstOrDefault(), false),
                MinValue = Xml.GetDouble(parameterElement.Descendants("MinValue").FirstOrDefault(), 0),
                MaxValue = Xml.GetDouble(parameterElement.Descendants("MaxValue").FirstOrDefault(), 0),
            };

            return parameter;
        }

        /// <summary>
        /// Возвращает копию параметра, имеющую индивидуальное UID.
        /// </summary>
        /// <returns></returns>
        public Parameter Copy()
        {
            var result = Global.DeepCopy(this);
            // A fresh UID keeps the copy distinct from its source in UID lookups, while
            // CopiedFromParameter keeps the link back.
            result.UID = Guid.NewGuid().ToString();
            result.CopiedFromParameter = UID;

            return result;
        }

        public String GetPath()
        {
            // A parameter without a block has an empty path.
            return (Block == null) ? String.Empty : Block.GetPath();
        }

        public XElement ToXml()
        {
            // CopiedFromParameter is written even when null, as an element with no content.
            var result = 
                new XElement("Parameter",
                    new XAttribute("Name", Name),
                    new XAttribute("UID", UID),
                    new XElement("Value", Value),
                    new XElement("Units", Units),
                    new XElement("Description", Description),
                    new XElement("ShowInBlock", ShowInBlock),
                    new XElement("IsKnown", IsKnown),
                    new XElement("CopiedFromParameter", CopiedFromParameter),
                    new XElement("HasLimits", HasLimits),
                    new XElement("MinValue", MinValue),
                    new XElement("MaxValue", MaxValue)
                );

            return result;
        }

        #endregion

        #region Private fields

        [NonSerialized] private Block block;

        #endregion

    }
}
