/*
 * Represents a constant number in an expression tree. Evaluate wraps the stored double in an
 * ExpressionResult, and ToXml and FromXml persist the number in a Value element.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace DASY.Expressions
{
    [Serializable]
    internal class NumberExpression : Expression
    {
        public const string Type = "number";

        public NumberExpression(double value)
        {
            Value = value;
        }

        public NumberExpression()
        {
        }

        /// <summary>
        /// Invariant culture keeps the decimal point fixed, so 2.5 shows as "2.5" under any system
        /// locale.
        /// </summary>
        public override string Text
        {
            get { return Value.ToString(CultureInfo.InvariantCulture); }
        }

        protected override string ExpressionType
        {
            get { return Type; }
        }

        private double Value { get; set; }

        public override ExpressionResult Evaluate()
        {
            ExpressionResult expressionResult = new ExpressionResult
                                                {
                                                    Value = Value
                                                };
            return expressionResult;
        }

        /// <summary>
        /// This is a leaf node, so the sequence holds only this expression.
        /// </summary>
        public override IEnumerable<Expression> GetAllExpressions()
        {
            return new[] { this };
        }

        public override XElement ToXml()
        {
            XElement parent = base.ToXml();
            parent.Add(new XElement("Value", Value));
            return parent;
        }

        protected override bool FromXml(XElement expressionElement, IList<Parameter> parameters)
        {
            if (!base.FromXml(expressionElement, parameters))
            {
                return false;
            }
            // A missing Value element loads as 0.0.
            Value = Xml.GetDouble(expressionElement.Element("Value"), 0.0);
            return true;
        }
    }
}
