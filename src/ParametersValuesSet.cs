using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DASY
{
    /// <summary>
    /// Set of parameters values.
    /// </summary>
    [Serializable]
    internal class ParametersValuesSet
    {
        /// <summary>
        /// Name of set.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets dictionary of parameters values. Key is parameter UID.
        /// </summary>
        public Dictionary<string, double> Parameters { get { return parameters; } }

        [NonSerialized]
        private readonly Dictionary<string, double> parameters = new Dictionary<string, double>();

        private Dictionary<string, double> parameterUIDs;

        /// <summary>
        /// Creates parameters values set.
        /// </summary>
        /// <param name="name">
        /// Name of set.
        /// </param>
        /// <param name="parameters">
        /// List of parameters used to populate the set.
        /// </param>
        public ParametersValuesSet(string name, IEnumerable<Parameter> parameters)
        {
            Name = name;
            // A null list gives an empty set; CreateFromXml relies on this and fills the
            // dictionary itself.
            if (parameters != null)
            {
                foreach (Parameter p in parameters)
                {
                    // A repeated UID keeps the first parameter's value.
                    if (!this.parameters.ContainsKey(p.UID))
                        this.parameters.Add(p.UID, p.Value);
                }
            }
        } // Конструктор [õ]

        /// <summary>
        /// Creates instance of <see cref="ParametersValuesSet"/> based on XML element.
        /// </summary>
        /// <param name="setElement">
        /// XML element containing parameters values set data.
        /// </param>
        /// <param name="parameters">
        /// List of parameters the set values refer to.
        /// </param>
        /// <returns>
        /// Created <see cref="ParametersValuesSet"/> object.
        /// </returns>
        public static ParametersValuesSet CreateFromXml(XElement setElement, IList<Parameter> parameters)
        {
            // A null element returns null without a message; every other failure reports through
            // Global.Error and returns null, dropping values already read.
            if (setElement == null)
                return null;
            string name = Xml.GetString(setElement.Attribute("Name"), null);
            if (string.IsNullOrEmpty(name))
            {
                Global.Error("XML error", "Parameters values set does not have a name.", true);
                return null;
            }
            ParametersValuesSet set = new ParametersValuesSet(name, null);
            foreach (XElement pvElement in setElement.Elements("Parameter"))
            {
                string pName = Xml.GetString(pvElement.Attribute("Name"), string.Empty);
                string pUID;
                if (!Xml.TryGetString(pvElement.Attribute("UID"), out pUID))
                {
                    Global.Error("XML error", string.Format("Parameter \"{0}\" in parameters values set does not have UID.", pName), true);
                    return null;
                }
                double pValue;
                if (!Xml.TryGetDouble(pvElement.Attribute("Value"), out pValue))
                {
                    string errorMessage = string.Format("Parameter \"{0}\" with UID \"{1}\" in parameters values set does not have value.", pName, pUID);
                    Global.Error("XML error", errorMessage, true);
                    return null;
                }
                // UIDs match case-insensitively, but the stored key is the parameter's own
                // spelling, matching the keys the constructor produces.
                Parameter p = parameters.FirstOrDefault(pp => pp.UID.ToUpper().Equals(pUID.ToUpper()));
                if (p == null)
                {
                    Global.Error("XML error", string.Format("There is no parameter with\nName: {0}\nUID: {1}", pName, pUID), true);
                    return null;
                }
                // A UID appearing twice in the element makes Dictionary.Add throw.
                set.parameters.Add(p.UID, pValue);
            }
            return set;
        } // CreateFromXml

        /// <summary>
        /// Creates an XML element containing parameters values set.
        /// </summary>
        /// <returns>
        /// Created <see cref="XElement"/>.
        /// </returns>
        public XElement ToXml()
        {
            // Writes the layout CreateFromXml reads back; Parameter elements get no Name
            // attribute, which the reader uses only in error messages.
            XElement setElement = new XElement("Set", new XAttribute("Name", Name));
            foreach (KeyValuePair<string, double> kvp in parameters)
            {
                // XAttribute writes the double in culture-invariant form.
                setElement.Add(new XElement("Parameter",
                    new XAttribute("UID", kvp.Key),
                    new XAttribute("Value", kvp.Value)));
            }
            return setElement;
        } // ToXml
    }
}
