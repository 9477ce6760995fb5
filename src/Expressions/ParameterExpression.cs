/*
 * A leaf expression that refers to a Parameter and evaluates to that parameter's current value.
 * The parameter is linked in several ways. The constructor takes it directly. FromXml looks up the
 * UID stored in a Parameter child element. After binary serialization, the OnSerializing hook
 * saves only the UID, and RestoreAfterDeserialization resolves it from a UID-keyed dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace DASY.Expressions
{
    [Serializable]
    internal class ParameterExpression : Expression
    {
        public const string Type = "parameter";

        /// <summary>
        /// The Parameter object itself is not serialized; only its UID travels in parameterUID, so
        /// a deserialized instance is relinked to the caller's parameter objects.
        /// </summary>
        [NonSerialized]
        private Parameter parameter;

        /// <summary>
        /// Written only by BeforeSerialization and read only by RestoreAfterDeserialization.
        /// </summary>
        private string parameterUID;

        public ParameterExpression(Parameter parameter)
        {
            this.Parameter = parameter;
        }

        /// <summary>
        /// Leaves Parameter null, so Text is empty until FromXml or RestoreAfterDeserialization
        /// links a parameter.
        /// </summary>
        public ParameterExpression()
        { }

        public Parameter Parameter
        {
            get { return this.parameter; }
            private set { this.parameter = value; }
        }

        public override string Text
        {
            get
            {
                if (this.Parameter == null)
                { return string.Empty; }
                return this.Parameter.Name;
            }
        }

        protected override string ExpressionType { get { return Type; } }

        public override ExpressionResult Evaluate()
        {
            var result = new ExpressionResult();
            // The value is read at evaluation time, so changes to the parameter appear in the next
            // result.
            result.Value = this.Parameter.Value;
            return result;
        }

        public override IEnumerable<Expression> GetAllExpressions()
        {
            // It has no sub-expressions, so the sequence holds only this instance.
            return new ParameterExpression[] { this };
        }

        public override bool RestoreAfterDeserialization(Dictionary<string, Parameter> parameters)
        {
            // Returns false when no UID was stored or it is not in the dictionary; the parameter
            // is then left null.
            return this.parameterUID != null && parameters.TryGetValue(this.parameterUID, out this.parameter);
        }

        public override XElement ToXml()
        {
            var root = base.ToXml();
            // Both name and UID are written, but FromXml resolves by UID alone; the name appears
            // only in its error messages.
            root.Add(new XElement("Parameter",
                new XAttribute("Name", this.Parameter.Name),
                new XAttribute("UID", this.Parameter.UID)));
            return root;
        }

        protected override bool FromXml(XElement expressionElement, IList<Parameter> parameters)
        {
            // If the base part fails, the Parameter child is never read.
            if (!base.FromXml(expressionElement, parameters)) { return false; }

            var parameterElement = expressionElement.Element("Parameter");
            if (parameterElement == null)
            {
                Global.Error("XML error", "ParameterExpression does not have Parameter.", true);
                return false;
            }
            var name = Xml.GetString(parameterElement.Attribute("Name"), string.Empty);
            var uid = Xml.GetString(parameterElement.Attribute("UID"), null);
            if (uid == null)
            {
                Global.Error("XML error",
                    string.Format("Parameter \"{0}\" in ParameterExpression does not have UID.", name), true);
                return false;
            }
            // UIDs are compared ignoring case: a stored "ab12" matches a parameter whose UID is
            // "AB12". If several match, the first in the list wins.
            var foundParameter = parameters.FirstOrDefault(p => p.UID.ToUpper().Equals(uid.ToUpper()));
            if (foundParameter == null)
            {
                var message = string.Format(
                    "Can not find following parameter used in ParameterExpression:\nName: {0}\nUID: {1}.", name, uid);
                Global.Error("XML error", message, true);
                return false;
            }
            // Assigned only after every check passes; on any failure Parameter keeps its earlier
            // value.
            this.Parameter = foundParameter;
            return true;
        }

        [OnSerializing]
        private void BeforeSerialization(StreamingContext context)
        {
            // Runs before the fields are written, so the current UID is captured; a null parameter
            // stores null, which makes RestoreAfterDeserialization return false.
            this.parameterUID = this.parameter != null ? this.parameter.UID : null;
        }

    }
}
