/*
 * Keeps a fixed registry of named math functions, each with its argument count and an evaluation
 * delegate, and builds function nodes for an expression tree from it. CreateFunction looks a name
 * up and returns a FunctionExpression only when the argument count matches the registry, otherwise
 * null. A FunctionExpression evaluates its arguments left to right, stops at the first error, and
 * hands the results to the registered delegate. Simplify folds the node into a NumberExpression
 * once all arguments are numbers. The XML form stores the name, the argument count and
 * index-tagged argument elements, and FromXml takes the function back from the same registry.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;

namespace DASY.Expressions.Functions
{
    /// <summary>
    /// Contains functions
    /// </summary>
    internal static class FunctionsFactory
    {
        #region -- Data --

        /// <summary>
        /// Signature of every built-in: it receives the calling node, used for argument text in
        /// error messages, and the already evaluated argument results in argument order.
        /// </summary>
        public delegate ExpressionResult ExecuteDelegate(FunctionExpression function, IList<ExpressionResult> argResults);

        /// <summary>
        /// Keyed by exact, case-sensitive name because the Dictionary uses the default string
        /// comparer; filled once in the static constructor and only read afterwards.
        /// </summary>
        private static readonly Dictionary<string, FunctionInfo> ListOfFunctions;

        #endregion

        #region -- Constructor --

        static FunctionsFactory()
        {
            ListOfFunctions = new Dictionary<string, FunctionInfo>();
            // Adding a key twice would throw, so each name appears once; NumberOfArguments here is
            // the arity that CreateFunction and FromXml enforce.
            ListOfFunctions.Add("sin", new FunctionInfo {Function = "sin", NumberOfArguments = 1, Execute = Sin});
            ListOfFunctions.Add("cos", new FunctionInfo {Function = "cos", NumberOfArguments = 1, Execute = Cos});
            ListOfFunctions.Add("tan", new FunctionInfo {Function = "tan", NumberOfArguments = 1, Execute = Tan});
            ListOfFunctions.Add("asin", new FunctionInfo {Function = "asin", NumberOfArguments = 1, Execute = Asin});
            ListOfFunctions.Add("acos", new FunctionInfo {Function = "acos", NumberOfArguments = 1, Execute = Acos});
            ListOfFunctions.Add("atan", new FunctionInfo {Function = "atan", NumberOfArguments = 1, Execute = Atan});
            ListOfFunctions.Add("min", new FunctionInfo {Function = "min", NumberOfArguments = 2, Execute = Min});
            ListOfFunctions.Add("max", new FunctionInfo {Function = "max", NumberOfArguments = 2, Execute = Max});
        }

        #endregion

        #region -- Factory methods --

        /// <summary>
        /// Returns null both for an unknown name and for a wrong argument count, for example "min"
        /// with one argument, and the caller cannot tell which; the arguments list reference is
        /// stored in the node as passed.
        /// </summary>
        public static Expression CreateFunction(string function, List<Expression> arguments)
        {
            FunctionInfo info = GetFunctionInfo(function);

            if (info != null && info.NumberOfArguments == arguments.Count)
            {
                return new FunctionExpression(info, arguments);
            }

            return null;
        }

        /// <summary>
        /// Returns null instead of throwing for an unknown name; a null name makes TryGetValue
        /// throw.
        /// </summary>
        private static FunctionInfo GetFunctionInfo(string function)
        {
            FunctionInfo info;
            return ListOfFunctions.TryGetValue(function, out info) ? info : null;
        }

        #endregion

        #region -- Helper functions --

        /// <summary>
        /// The domain check keeps NaN out of results: outside [-1; 1] an error naming the
        /// argument's text and value is returned instead of a value.
        /// </summary>
        private static ExpressionResult Acos(FunctionExpression function, IList<ExpressionResult> argResults)
        {
            ExpressionResult result = new ExpressionResult();

            if (argResults[0].Value < -1 || argResults[0].Value > 1)
            {
                result.Error = true;
                result.ErrorMessage = string.Format("Can not compute acos, argument is out of range [-1; 1]: {0} = {1}.", function.Arguments[0].Text,
                                                    argResults[0].Value);
            }
            else
            {
                result.Value = Math.Acos(argResults[0].Value);
            }

            return result;
        }

        /// <summary>
        /// Same [-1; 1] check as Acos; for example asin(1.5) reports the argument text with 1.5 and
        /// leaves Value at 0.
        /// </summary>
        private static ExpressionResult Asin(FunctionExpression function, IList<ExpressionResult> argResults)
        {
            ExpressionResult result = new ExpressionResult();

            if (argResults[0].Value < -1 || argResults[0].Value > 1)
            {
                result.Error = true;
                result.ErrorMessage = string.Format("Can not compute asin, argument is out of range [-1; 1]: {0} = {1}.", function.Arguments[0].Text,
                                                    argResults[0].Value);
            }
            else
            {
                result.Value = Math.Asin(argResults[0].Value);
            }

            return result;
        }

        /// <summary>
        /// Defined for every real input, so there is no error path; argResults needs at least one
        /// item, which the arity checks in CreateFunction and FromXml ensure.
        /// </summary>
        private static ExpressionResult Atan(FunctionExpression function, IList<ExpressionResult> argResults)
        {
            ExpressionResult result = new ExpressionResult();

            result.Value = Math.Atan(argResults[0].Value);

            return result;
        }

        private static ExpressionResult Cos(FunctionExpression function, IList<ExpressionResult> argResults)
        {
            ExpressionResult result = new ExpressionResult();

            result.Value = Math.Cos(argResults[0].Value);

            return result;
        }

        /// <summary>
        /// Uses only the first two results, matching the registered arity of 2; there is no error
        /// case.
        /// </summary>
        private static ExpressionResult Max(FunctionExpression function, IList<ExpressionResult> argResults)
        {
            ExpressionResult result = new ExpressionResult();

            result.Value = Math.Max(argResults[0].Value, argResults[1].Value);

            return result;
        }

        private static ExpressionResult Min(FunctionExpression function, IList<ExpressionResult> argResults)
        {
            ExpressionResult result = new ExpressionResult();

            result.Value = Math.Min(argResults[0].Value, argResults[1].Value);

            return result;
        }

        private static ExpressionResult Sin(FunctionExpression function, IList<ExpressionResult> argResults)
        {
            ExpressionResult result = new ExpressionResult();

            result.Value = Math.Sin(argResults[0].Value);

            return result;
        }

        private static ExpressionResult Tan(FunctionExpression function, IList<ExpressionResult> argResults)
        {
            // Poles are found after reducing into [0; 2*pi), with a 1e-10 tolerance. For example,
            // 5*pi/2 reduces to pi/2 and -pi/2 to 3*pi/2, which are reported as an error instead of
            // returning a huge finite value.
            double tanArgNormalized = (argResults[0].Value % (2*Math.PI) + 2*Math.PI) % (2*Math.PI);
            ExpressionResult result = new ExpressionResult();

            // Only the normalized value is tested against the poles; Math.Tan below still receives
            // the original argument.
            if (Math.Abs(tanArgNormalized - Math.PI/2) < Global.ZeroAccuracy)
            {
                result.Error = true;
                result.ErrorMessage = string.Format("Can not compute tan: argument {0} = pi/2 => tangent is infinity.", function.Arguments[0].Text);
            }
            else if (Math.Abs(tanArgNormalized - 3*Math.PI/2) < Global.ZeroAccuracy)
            {
                result.Error = true;
                result.ErrorMessage = string.Format("Can not compute tan: argument {0} = -pi/2 => tangent is infinity.", function.Arguments[0].Text);
            }
            else
            {
                result.Value = Math.Tan(argResults[0].Value);
            }

            return result;
        }

        #endregion

        #region -- Nested classes --

        /// <summary>
        /// Registry entry shared by every FunctionExpression created for that name, including nodes
        /// rebuilt from XML.
        /// </summary>
        [Serializable]
        internal class FunctionInfo
        {
            public string Function { get; set; }
            public int NumberOfArguments { get; set; }
            public ExecuteDelegate Execute { get; set; }
        }

        #endregion

        #region -- Nested class FunctionExpression --

        /// <summary>
        /// Expression node that applies a registry function to argument sub-expressions; Info is
        /// null until the internal constructor or FromXml sets it.
        /// </summary>
        [Serializable]
        public class FunctionExpression : Expression
        {
            public const string Type = "function";
            private readonly List<Expression> arguments;

            /// <summary>
            /// Used before FromXml fills Info and the arguments; Text, Evaluate and Simplify need
            /// Info set first.
            /// </summary>
            public FunctionExpression()
            {
                this.arguments = new List<Expression>();
            }

            internal FunctionExpression(FunctionInfo info, List<Expression> arguments)
            {
                this.Info = info;
                this.arguments = arguments;
            }

            /// <summary>
            /// Joins argument texts with ", ", for example max(a, 2); Aggregate without a seed
            /// needs at least one argument.
            /// </summary>
            public override string Text
            {
                get
                {
                    string argumentsText = this.arguments.Select(e => e.Text).Aggregate((w, n) => w + ", " + n);
                    return string.Format("{0}({1})", this.Info.Function, argumentsText);
                }
            }

            protected internal List<Expression> Arguments
            {
                get { return this.arguments; }
            }

            protected override string ExpressionType
            {
                get { return Type; }
            }

            private FunctionInfo Info { get; set; }

            /// <summary>
            /// Replaces each argument slot of the copy with a clone of the corresponding argument
            /// of this node.
            /// </summary>
            public override Expression Clone()
            {
                FunctionExpression clone = (FunctionExpression)base.Clone();

                // Clone arguments
                for (int i = 0; i < clone.arguments.Count; i++)
                {
                    clone.arguments[i] = this.arguments[i].Clone();
                }

                return clone;
            }

            /// <summary>
            /// Arguments are evaluated left to right and the first error is returned unchanged, so
            /// later arguments are not evaluated; for example min(acos(2), x) reports the acos
            /// error.
            /// </summary>
            public override ExpressionResult Evaluate()
            {
                ExpressionResult result;

                List<ExpressionResult> argResults = new List<ExpressionResult>();

                // Evaluate all arguments
                foreach (Expression arg in this.arguments)
                {
                    result = arg.Evaluate();

                    if (result.Error)
                    {
                        return result;
                    }

                    argResults.Add(result);
                }

                return this.Info.Execute(this, argResults);
            }

            /// <summary>
            /// Pre-order list: this node first, then each argument's subtree in order.
            /// </summary>
            public override IEnumerable<Expression> GetAllExpressions()
            {
                List<Expression> list = new List<Expression> {this};
                foreach (Expression arg in this.arguments)
                {
                    list.AddRange(arg.GetAllExpressions());
                }

                return list;
            }

            /// <summary>
            /// All stops at the first argument that fails to restore, so later arguments are not
            /// visited.
            /// </summary>
            public override bool RestoreAfterDeserialization(Dictionary<string, Parameter> parameters)
            {
                return this.arguments.All(a => a.RestoreAfterDeserialization(parameters));
            }

            /// <summary>
            /// Rewrites argument slots in place, so this node is already changed even when null is
            /// returned partway through.
            /// </summary>
            public override Expression Simplify()
            {
                // Simplify all arguments
                for (int i = 0; i < this.arguments.Count; i++)
                {
                    Expression arg = this.arguments[i];
                    Expression simplifyArg = arg.Simplify();

                    // A null from any argument aborts the whole simplification after reporting
                    // through Global.Error.
                    if (simplifyArg == null)
                    {
                        Global.Error(string.Format("Function simplification ({0})", this.Info.Function), "Can not simplify expression " + arg.Text);
                        return null;
                    }

                    this.arguments[i] = simplifyArg;
                }

                // Simplify this function
                if (this.arguments.All(arg => arg is NumberExpression))
                {
                    // Evaluate all arguments
                    List<ExpressionResult> argResults = new List<ExpressionResult>();
                    // Unlike the Execute failure below, an argument evaluation error here returns
                    // null without calling Global.Error.
                    foreach (Expression arg in this.arguments)
                    {
                        ExpressionResult result = arg.Evaluate();

                        if (result.Error)
                        {
                            return null;
                        }

                        argResults.Add(result);
                    }

                    ExpressionResult operationResult = this.Info.Execute(this, argResults);

                    if (operationResult.Error)
                    {
                        Global.Error(string.Format("Function simplification ({0})", this.Info.Function), operationResult.ErrorMessage);
                        return null;
                    }

                    // Constant folding: max(2, 3) becomes a NumberExpression of 3 that keeps this
                    // node's OriginalExpression.
                    return new NumberExpression(operationResult.Value) {OriginalExpression = this.OriginalExpression};
                }

                // Any non-number argument keeps the function node, which now holds the simplified
                // arguments.
                return this;
            }

            /// <summary>
            /// Collects what each argument's own Substitute returns, then replaces direct
            /// ParameterExpression arguments bound to the same Parameter; if any slot here was
            /// replaced, one parameter-minus-expression operation is appended to the list.
            /// </summary>
            public override IEnumerable<Expression> Substitute(ParameterExpression parameterExpression, Expression expression)
            {
                List<Expression> removedExpressions = new List<Expression>();
                bool substituted = false;

                for (int i = 0; i < this.arguments.Count; i++)
                {
                    removedExpressions.AddRange(this.arguments[i].Substitute(parameterExpression, expression));
                    ParameterExpression param = this.arguments[i] as ParameterExpression;
                    if (param != null)
                    {
                        if (param.Parameter == parameterExpression.Parameter)
                        {
                            // Each replaced slot gets its own clone, so one substituted expression
                            // is not shared between slots.
                            this.arguments[i] = expression.Clone();
                            substituted = true;
                        }
                    }
                }

                if (substituted)
                {
                    removedExpressions.Add(Operations.OperationsFactory.CreateOperation('-', parameterExpression, expression));
                }
                return removedExpressions;
            }

            /// <summary>
            /// Adds the name and arity after the base element's content, then one child per
            /// argument with an Index attribute that FromXml uses to restore order.
            /// </summary>
            public override XElement ToXml()
            {
                XElement expressionElement = base.ToXml();
                expressionElement.Add(new XElement("Function", this.Info.Function),
                                      new XElement("NumberOfArguments", this.Info.NumberOfArguments));

                for (int i = 0; i < this.arguments.Count; i++)
                {
                    XElement argumentElement = this.arguments[i].ToXml();
                    argumentElement.Add(new XAttribute("Index", i));
                    expressionElement.Add(argumentElement);
                }

                return expressionElement;
            }

            /// <summary>
            /// Fails with a reported error on an unknown name, on an arity that differs from the
            /// registry, or when an index does not have exactly one child; an argument that fails
            /// to load returns false without a message here.
            /// </summary>
            protected override bool FromXml(XElement expressionElement, IList<Parameter> parameters)
            {
                if (!base.FromXml(expressionElement, parameters))
                {
                    return false;
                }

                string function = Xml.GetString(expressionElement.Element("Function"), String.Empty);
                this.Info = GetFunctionInfo(function);
                if (this.Info == null)
                {
                    Global.Error("XML error", "Can not find function with name: " + function);
                    return false;
                }

                // A result of -1 can never match a registered arity, so the check below then
                // fails.
                int numberOfArguments = Xml.GetInt(expressionElement.Element("NumberOfArguments"), -1);
                if (this.Info.NumberOfArguments != numberOfArguments)
                {
                    string errorText = string.Format("Wrong number of arguments ({1} instead of {2}) for function: {0}", function,
                                                     numberOfArguments, this.Info.NumberOfArguments);
                    Global.Error("XML error", errorText);
                    return false;
                }

                // Argument children are matched by their Index attribute, not by document order;
                // for max, elements tagged 1 then 0 still load in the order 0, 1.
                List<XElement> argumentElements = expressionElement.Elements("Expression").ToList();

                // Cleared before loading so a reused instance does not keep older arguments; a
                // failure partway leaves a partial list.
                this.arguments.Clear();
                for (int i = 0; i < numberOfArguments; i++)
                {
                    // Copied into a local so the lambda captures this iteration's value.
                    int index = i;
                    List<XElement> indexedElements = argumentElements.Where(e => (Xml.GetInt(e.Attribute("Index"), -1) == index)).ToList();

                    if (indexedElements.Count != 1)
                    {
                        string errorText = string.Format("In function: {0}\nThere must be exactly one argument for each index from 1 to {1}.", function,
                                                         numberOfArguments);
                        Global.Error("Xml error", errorText);
                        return false;
                    }

                    Expression arg = Expression.CreateFromXml(indexedElements.First(), parameters);
                    if (arg == null)
                    {
                        return false;
                    }

                    this.arguments.Add(arg);
                }

                return true;
            }
        }

        #endregion
    }
}
