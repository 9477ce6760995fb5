/*
 * Defines the base node of a serializable expression tree, where each node reports its text,
 * evaluates to an ExpressionResult, lists itself with its sub-nodes and writes itself to XML.
 * CreateFromXml reads the Type attribute, maps it to a concrete class through ExpressionHelper,
 * builds it with Activator and then lets the virtual FromXml fill it, so node types with nested
 * operands recurse back into CreateFromXml. The base defaults make Simplify return the node
 * itself, Substitute report no changes and RestoreAfterDeserialization succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace DASY.Expressions
{
    [Serializable]
    internal abstract class Expression
    {
        public abstract string Text { get; }
	    public string OriginalExpression { get; set; }

        protected abstract string ExpressionType { get; }

        #region constructors

        /// <summary>
        /// Activator.CreateInstance(Type) in CreateFromXml needs each concrete subclass to supply
        /// its own public parameterless constructor, since this one is protected.
        /// </summary>
        protected Expression()
        {
        }

        #endregion

        #region public methods

        /// <summary>
        /// Returns null in three cases: a missing or empty Type and an unmapped Type are reported
        /// through Global.Error first, while a false FromXml returns null here with no further
        /// report.
        /// </summary>
        public static Expression CreateFromXml(XElement expressionElement, IList<Parameter> parameters)
        {
            string type = Xml.GetString(expressionElement.Attribute("Type"), null);

            if (string.IsNullOrEmpty(type))
            {
                Global.Error("XML error", "Expression must have a type.", true);
                return null;
            }

            Type expressionType = ExpressionHelper.GetExpressionType(type);

            if (expressionType == null)
            {
                Global.Error("XML error", string.Format("Unknown expression type: {0}", type), true);
                return null;
            }

            Expression expression = (Expression)Activator.CreateInstance(expressionType);

            if (!expression.FromXml(expressionElement, parameters))
            {
                return null;
            }

            return expression;
        }

        /// <summary>
        /// MemberwiseClone is shallow, so child nodes and parameter references stay shared; node
        /// types with children override this to clone them, as OperationExpression does.
        /// </summary>
        public virtual Expression Clone()
        {
            return (Expression)MemberwiseClone();
        }

        public abstract ExpressionResult Evaluate();

        public abstract IEnumerable<Expression> GetAllExpressions();

        /// <summary>
        /// Distinct collapses repeated occurrences, so (x + x) yields a single x, using the
        /// Parameter type's own equality.
        /// </summary>
        public List<Parameter> GetParameters()
        {
            IEnumerable<Parameter> parameters = GetAllExpressions().
                Where(e => e is ParameterExpression).Cast<ParameterExpression>().
                Select(e => e.Parameter);

            return parameters.Distinct().ToList();
        }

        public virtual bool RestoreAfterDeserialization(Dictionary<string, Parameter> parameters)
        {
            return true;
        }

        public virtual Expression Simplify()
        {
            return this;
        }

        public virtual IEnumerable<Expression> Substitute(ParameterExpression parameterExpression, Expression expression)
        {
            return new List<Expression>();
        }

        /// <summary>
        /// Subclasses add their own content to this element, and FromXml reads the same Type and
        /// OriginalExpression layout back.
        /// </summary>
        public virtual XElement ToXml()
        {
            XElement expressionElement = new XElement("Expression",
                                        new XAttribute("Type", ExpressionType),
                                        new XElement("OriginalExpression", OriginalExpression)
                                    );

            return expressionElement;
        }

        protected virtual bool FromXml(XElement expressionElement, IList<Parameter> parameters)
        {
            OriginalExpression = Xml.GetString(expressionElement.Element("OriginalExpression"), string.Empty);

            return true;
        }

        #endregion
    }
}
