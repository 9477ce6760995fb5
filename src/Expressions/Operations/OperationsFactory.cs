/*
 * Builds and evaluates binary arithmetic nodes for the expression tree. A static constructor fills
 * a table from the five characters + - * / ^ to an OperationInfo pairing the character with its
 * ExecuteDelegate; CreateOperation and FromXml both look operators up there, so any other
 * character gives null or a failed load. OperationExpression evaluates Operand1 then Operand2,
 * returns the first error result it meets, and otherwise hands both values to the delegate, which
 * either fills Value or sets Error with a message quoting operand text. Clone, Substitute,
 * Simplify, ToXml and FromXml all recurse through both operands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace DASY.Expressions.Operations
{
    internal static class OperationsFactory
    {
        #region private static members

        /// <summary>
        /// Keyed by operator character; filled once in the static constructor and only read
        /// afterwards, so each OperationInfo instance is shared by every node using that operator.
        /// </summary>
        private static readonly Dictionary<char, OperationInfo> ListOfOperations = new Dictionary<char, OperationInfo>();

        /// <summary>
        /// Add, Subtract and Multiply never set Error; double overflow simply gives an infinite
        /// Value.
        /// </summary>
        private static ExpressionResult Add(OperationExpression operation, ExpressionResult operandResult1, ExpressionResult operandResult2)
        {
            return new ExpressionResult { Value = operandResult1.Value + operandResult2.Value };
        }

        private static ExpressionResult Divide(OperationExpression operation, ExpressionResult operandResult1, ExpressionResult operandResult2)
        {
            ExpressionResult result = new ExpressionResult();

            // Any divisor whose magnitude is below Global.ZeroAccuracy counts as zero, so a
            // near-zero divisor is an error rather than a huge quotient; the message quotes the
            // divisor's Text, such as "(x - 2)".
            if (Math.Abs(operandResult2.Value) < Global.ZeroAccuracy)
            {
                result.Error = true;
                result.ErrorMessage = string.Format("Devision by zero: {0} = 0.", operation.Operand2.Text);
            }
            else
            {
                result.Value = (operandResult1.Value) / (operandResult2.Value);
            }

            return result;
        }

        private static ExpressionResult Exponentiate(OperationExpression operation, ExpressionResult operandResult1, ExpressionResult operandResult2)
        {
            ExpressionResult result = new ExpressionResult();

            // A negative base with a fractional exponent has no real result and would give NaN
            // from Math.Pow. For example, -8 ^ 0.5 is an error while -8 ^ 2 = 64 is computed. The
            // % 1 test allows a fraction of up to 1e-10, and a negative base then takes the
            // exponent rounded to an integer.
            if (operandResult1.Value < 0 && Math.Abs(operandResult2.Value % 1) > Global.ZeroAccuracy)
            {
                result.Error = true;
                result.ErrorMessage = string.Format("Can not use real exponent with negative base: base {0} < 0, exponent {1} is not integer => {2} is not a real number.",
                    operation.Operand1.Text, operation.Operand2.Text, operation.Text);
            }
            else
            {
                // A negative base with an integral exponent stays real, for example -2 ^ 3 gives
                // Math.Pow(-2, 3) = -8.
                result.Value = Math.Pow(operandResult1.Value, operandResult1.Value < 0 ? Math.Round(operandResult2.Value) : operandResult2.Value);
            }

            return result;
        }

        private static ExpressionResult Multiply(OperationExpression operation, ExpressionResult operandResult1, ExpressionResult operandResult2)
        {
            return new ExpressionResult { Value = operandResult1.Value * operandResult2.Value };
        }

        private static ExpressionResult Subtract(OperationExpression operation, ExpressionResult operandResult1, ExpressionResult operandResult2)
        {
            return new ExpressionResult { Value = operandResult1.Value - operandResult2.Value };
        }

        #endregion

        static OperationsFactory()
        {
            ListOfOperations.Add('+', new OperationInfo { Operation = '+', Execute = Add });
            ListOfOperations.Add('-', new OperationInfo { Operation = '-', Execute = Subtract });
            ListOfOperations.Add('*', new OperationInfo { Operation = '*', Execute = Multiply });
            ListOfOperations.Add('/', new OperationInfo { Operation = '/', Execute = Divide });
            ListOfOperations.Add('^', new OperationInfo { Operation = '^', Execute = Exponentiate });
        }

        /// <summary>
        /// Returns null for an unregistered character instead of throwing, so callers must check
        /// the result.
        /// </summary>
        public static Expression CreateOperation(char operation, Expression operand1, Expression operand2)
        {
            OperationInfo info = GetOperationInfo(operation);

            if (info != null)
            {
                return new OperationExpression(info, operand1, operand2);
            }
            else
            {
                return null;
            }
        }

        private static OperationInfo GetOperationInfo(char operation)
        {
            OperationInfo info;
            if (!ListOfOperations.TryGetValue(operation, out info))
            {
                return null;
            }
            return info;
        }

        [Serializable]
        public class OperationInfo
        {
            public ExecuteDelegate Execute { get; set; }
            public char Operation { get; set; }
        }

        [Serializable]
        public class OperationExpression : Expression
        {
            public const string Type = "operation";

            /// <summary>
            /// Used by Activator in CreateFromXml; Info and both operands stay null until FromXml
            /// fills them, so Text and Evaluate need FromXml to have succeeded.
            /// </summary>
            public OperationExpression()
            {
            }

            internal OperationExpression(OperationInfo info, Expression operand1, Expression operand2)
            {
                Info = info;
                Operand1 = operand1;
                Operand2 = operand2;
            }

            public Expression Operand1 { get; private set; }
            public Expression Operand2 { get; private set; }
            public char Operation { get { return Info.Operation; } }
            /// <summary>
            /// Every operation is fully parenthesized and the format places the operator between
            /// the operands, so operands a and b with '/' give "(a / b)".
            /// </summary>
            public override string Text { get { return string.Format("({0} {2} {1})", Operand1.Text, Operand2.Text, Info.Operation); } }

            protected override string ExpressionType { get { return Type; } }
            private OperationInfo Info { get; set; }

            public override Expression Clone()
            {
                // The base clone copies the shared Info reference, then each operand subtree is
                // cloned so later edits to the copy leave the original tree untouched.
                OperationExpression result = (OperationExpression)base.Clone();
                result.Operand1 = Operand1.Clone();
                result.Operand2 = Operand2.Clone();
                return result;
            }

            public override ExpressionResult Evaluate()
            {
                // When Operand1 fails, Operand2 is never evaluated and Operand1's error result is
                // passed up unchanged.
                ExpressionResult result1 = Operand1.Evaluate();
                if (result1.Error) return result1;

                ExpressionResult result2 = Operand2.Evaluate();
                if (result2.Error) return result2;

                return Info.Execute(this, result1, result2);
            }

            public override IEnumerable<Expression> GetAllExpressions()
            {
                // Pre-order listing: this node first, then all of Operand1's subtree, then
                // Operand2's.
                List<Expression> result = new List<Expression> { this };

                result.AddRange(Operand1.GetAllExpressions());
                result.AddRange(Operand2.GetAllExpressions());

                return result;
            }

            public override bool RestoreAfterDeserialization(Dictionary<string, Parameter> parameters)
            {
                // The && short-circuits, so when Operand1 fails Operand2 is not restored at all.
                return Operand1.RestoreAfterDeserialization(parameters) && Operand2.RestoreAfterDeserialization(parameters);
            }

            /// <summary>
            /// When either operand simplifies to null the node returns null and keeps its old
            /// operands; otherwise it swaps in the simplified operands and returns this same node
            /// rather than a new one.
            /// </summary>
            public override Expression Simplify()
            {
                Expression newOperand1 = Operand1.Simplify();
                Expression newOperand2 = Operand2.Simplify();

                if (newOperand1 == null || newOperand2 == null)
                {
                    return null;
                }
            
                Operand1 = newOperand1;
                Operand2 = newOperand2;

                return this;
            }

            /// <summary>
            /// Recurses into both operands first, then replaces any direct operand whose Parameter
            /// is the same object as the target's with its own clone of expression, so no two sites
            /// share nodes. Each operation node with at least one direct replacement adds one
            /// "(parameter - expression)" entry, so substituting x by (y + 1) in (x * x) replaces
            /// both operands but adds a single entry.
            /// </summary>
            public override IEnumerable<Expression> Substitute(ParameterExpression parameterExpression, Expression expression)
            {
                List<Expression> changedExpressions = new List<Expression>();

                bool wasSubstituted = false;

                changedExpressions.AddRange(Operand1.Substitute(parameterExpression, expression));
                changedExpressions.AddRange(Operand2.Substitute(parameterExpression, expression));

                ParameterExpression pExpression1 = Operand1 as ParameterExpression;

                if (pExpression1 != null && (ReferenceEquals(pExpression1.Parameter, parameterExpression.Parameter)))
                {
                    Operand1 = expression.Clone();

                    wasSubstituted = true;
                }

                ParameterExpression pExpression2 = Operand2 as ParameterExpression;

                if (pExpression2 != null && (ReferenceEquals(pExpression2.Parameter, parameterExpression.Parameter)))
                {
                    Operand2 = expression.Clone();

                    wasSubstituted = true;
                }

                if (wasSubstituted)
                {
                    // The entry reuses the passed parameterExpression node itself, not a clone,
                    // together with the caller's expression object.
                    changedExpressions.Add(CreateOperation('-', parameterExpression, expression));
                }

                return changedExpressions;
            }

            public override XElement ToXml()
            {
                XElement expressionElement = base.ToXml();

                XElement operand1 = Operand1.ToXml();
                // The Index attributes let FromXml find each operand by number rather than by
                // element order.
                operand1.Add(new XAttribute("Index", 1));

                XElement operand2 = Operand2.ToXml();
                operand2.Add(new XAttribute("Index", 2));

                expressionElement.Add(
                    new XElement("Operation", Info.Operation),
                    operand1,
                    operand2);

                return expressionElement;
            }

            protected override bool FromXml(XElement expressionElement, IList<Parameter> parameters)
            {
                if (!base.FromXml(expressionElement, parameters))
                {
                    return false;
                }

                string operation = Xml.GetString(expressionElement.Element("Operation"), string.Empty);

                // The operator must be exactly one character; a missing, empty or longer value
                // such as "**" is rejected.
                if (string.IsNullOrEmpty(operation) || operation.Length > 1)
                {
                    Global.Error("XML error", string.Format("Wrong operation: {0}", operation), true);
                    return false;
                }

                Info = OperationsFactory.GetOperationInfo(operation[0]);
                if (Info == null)
                {
                    Global.Error("XML error", string.Format("Can not find operation: {0}", operation), true);
                    return false;
                }

                List<XElement> expressions = expressionElement.Elements("Expression").ToList();
                // Elements without an Index get -1 as the fallback and match neither operand; when
                // two elements share an index, the first one is used.
                XElement operand1 = expressions.FirstOrDefault(e => Xml.GetInt(e.Attribute("Index"), -1) == 1);
                XElement operand2 = expressions.FirstOrDefault(e => Xml.GetInt(e.Attribute("Index"), -1) == 2);

                if (operand1 == null || operand2 == null)
                {
                    Global.Error("XML error", "Operation must have two operands", true);
                    return false;
                }

                // Operands go back through CreateFromXml, so each may be any registered expression
                // type, nested to any depth.
                Operand1 = CreateFromXml(operand1, parameters);
                Operand2 = CreateFromXml(operand2, parameters);

                // A failed operand leaves this node partly filled, but returning false makes
                // CreateFromXml drop it by returning null.
                if (Operand1 == null || Operand2 == null)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// The node itself is passed along with both operand results so that error messages can
        /// quote operand and operation text.
        /// </summary>
        public delegate ExpressionResult ExecuteDelegate(OperationExpression operation, ExpressionResult operandResult1, ExpressionResult operandResult2);
    }
}
