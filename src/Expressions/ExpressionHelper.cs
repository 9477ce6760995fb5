using System;
using System.Collections.Generic;
using System.Linq;

using DASY.Expressions.Functions;
using DASY.Expressions.Operations;

namespace DASY.Expressions
{
    /// <summary>
    /// Maps the type names used to describe expressions to their classes; the table is filled once
    /// in the static constructor and only read afterwards.
    /// </summary>
    static class ExpressionHelper
    {
        static readonly Dictionary<string, Type> ExpressionTypes;

        static ExpressionHelper()
        {
            ExpressionTypes = new Dictionary<string, Type>();
            ExpressionTypes.Add("number", typeof(NumberExpression));
            ExpressionTypes.Add("parameter", typeof(ParameterExpression));
            ExpressionTypes.Add("operation", typeof(OperationsFactory.OperationExpression));
            ExpressionTypes.Add("function", typeof(FunctionsFactory.FunctionExpression));
        }

        /// <summary>
        /// Returns null for an unrecognised name instead of throwing, so callers must check the
        /// result.
        /// </summary>
        public static Type GetExpressionType(string type)
        {
            Type expressionType;
            return ExpressionTypes.TryGetValue(type, out expressionType) ? expressionType : null;
        }

        /*
         * This function simplifies equations which bind a parameter to an expression.
         * It goes through all expressions and tries to find the pattern parameter+expression or
         * parameter-expression, where the parameter is unknown. If this pattern is found, every
         * occurence of the parameter in every other equation is replaced with the expression.
         * The equation with the simplified parameter is removed from the equation system; the
         * substitutions made are collected in the restoreExpressions list, so the values of the
         * removed parameters can be calculated later with RestoreExpressions.
         */
        public static bool SimplifyExpressions(IEnumerable<Expression> expressions, out List<Expression> simplifiedExpressions, out List<Expression> restoreExpressions)
        {
            // Note: simplifiedExpressions shouldn't store references to the original expressions. If it does,
            // the original model will be modified!
            simplifiedExpressions = new List<Expression>(expressions.Select(e => e.Clone()));
            restoreExpressions = new List<Expression>();

            bool finished = false;

            // The loop keeps going while a pass removed an equation; a pass that finds nothing to
            // substitute leaves finished true and ends it.
            while (!finished)
            {
                // A pass is finished unless the foreach loop makes a substitution and sets this to
                // false, which starts another pass.
                finished = true;

                // Removing from simplifiedExpressions while enumerating it would invalidate the
                // enumerator, which is why every successful substitution breaks out and starts a
                // new pass.
                foreach (Expression exp in simplifiedExpressions)
                {
                    if (exp is NumberExpression) // For safety.
                    {
                        string str = string.Format("Expression does not contain parameters:\n\n{0}",
                                                   exp.OriginalExpression);
                        Global.Error("Expression error", str, true);
                        return false;
                    }

                    var op = exp as OperationsFactory.OperationExpression;
                    if (op != null)
                    {
                        // The flag is true for '+', and for that case the parameter is set to
                        // minus the other operand: from p + c = 0 it follows that p = -c, for
                        // example p + 3 gives p = -3. For '-' the parameter equals the other
                        // operand.
                        bool minus = op.Operation == '+';
                        // Operation is '+' or '-'
                        if (op.Operation != '+' && op.Operation != '-')
                            continue;

                        ParameterExpression variable = null;
                        Expression coefficient = null;

                        // When both operands are parameters, the unknown one is substituted. If
                        // both are known, Operand1 is picked and the IsKnown check below rejects
                        // it.
                        if (op.Operand1 is ParameterExpression && op.Operand2 is ParameterExpression)
                        {
                            if (((ParameterExpression) op.Operand1).Parameter.IsKnown)
                            {
                                variable = op.Operand2 as ParameterExpression;
                                coefficient = op.Operand1;
                            }
                            else
                            {
                                variable = op.Operand1 as ParameterExpression;
                                coefficient = op.Operand2;
                            }
                        }
                        else if (op.Operand2 is ParameterExpression && op.Operand1 is NumberExpression)
                        {
                            variable = op.Operand2 as ParameterExpression;
                            coefficient = op.Operand1;
                        }
                        else if (op.Operand1 is ParameterExpression && op.Operand2 is NumberExpression)
                        {
                            variable = op.Operand1 as ParameterExpression;
                            coefficient = op.Operand2;
                        }

                        // Only a top-level sum or difference of one unknown parameter and a number
                        // or parameter is taken. Deeper trees are left for the solver.
                        if (variable != null && coefficient != null && !variable.Parameter.IsKnown)
                        {
                            // We forget about this equation
                            simplifiedExpressions.Remove(op);

                            // For an addition the parameter equals the negated rest of the expression.
                            var restExpression = minus ? OperationsFactory.CreateOperation('*', new NumberExpression(-1), coefficient) : coefficient;
                            // Substitution runs on the remaining equations only, since this one
                            // was already removed from the list.
                            var restoreExps = Substitute(ref simplifiedExpressions, variable, restExpression);

                            // A failed simplification aborts the whole run, and the substitutions
                            // gathered so far are lost to the caller.
                            if (restoreExps == null)
                                return false;

                            // Substitute returns a list of expressions modified, which we will need
                            // to assign after all parameters are calculated. This way, we don't calculate
                            // expressions multiple times.
                            restoreExpressions.AddRange(restoreExps);

                            // Restart the loop.
                            finished = false;
                            break;
                        }
                    }
                }
            }

            return true;
        }

        // Find single unknown parameter in a list of expressions and substitute it with the
        // expression given. Return a list of expressions modified.
        static IEnumerable<Expression> Substitute(ref List<Expression> expressions, ParameterExpression parameter, Expression newExpression)
        {
            var restoreExpressions = new List<Expression>();
            // Each equation is substituted and then simplified in place; the returned bindings
            // from every equation are collected in order.
            for (int i = 0; i < expressions.Count; i++)
            {
                Expression expr = expressions[i];
                restoreExpressions.AddRange(expr.Substitute(parameter, newExpression));
                Expression simpl = expr.Simplify();

                if (simpl == null)
                {
                    return null;
                }

                expressions[i] = simpl;
            }

            return restoreExpressions;
        }

        /*
         * Calculate the values of all parameters bound to an expression.
         */
        public static void RestoreExpressions(IEnumerable<Parameter> knownParameters, IEnumerable<Expression> restoreExpressions)
        {
            var knowns = new List<Parameter>(knownParameters);
            var expressions = new List<Expression>(restoreExpressions);
            var toRemove = new List<Expression>();

            // Each pass evaluates every binding whose parameters are all known and removes them
            // after the pass, so chains of bindings resolve across several passes.
            while (expressions.Any())
            {
                // Every restore expression is assumed to be an operation with the bound parameter
                // as Operand1; any other shape throws on the casts.
                foreach (OperationsFactory.OperationExpression exp in expressions)
                {
                    var parameter = ((ParameterExpression)exp.Operand1).Parameter;
                    var expression = exp.Operand2;

                    // A binding for a known parameter is reported and removed from the list.
                    if (parameter.IsKnown)
                    {
                        Global.Error("Restore expression", "Can not set value for known parameter.", true);
                        toRemove.Add(exp);
                        continue;
                    }

                    var expressionParameters = expression.GetParameters();

                    // A binding is evaluated only when every parameter it uses is already known or
                    // restored earlier. If no binding qualifies in a pass, the rest can not be
                    // evaluated and the restoring stops.
                    if (!expressionParameters.Any(p => !p.IsKnown && !knowns.Contains(p)))
                    {
                        var res = expression.Evaluate();
                        if (res.Error)
                        {
                            string str = string.Format("Error while computing expression: {0}\n\n{1}",
                                                       res.ErrorMessage, expression.Text);
                            Global.Error("Expression evaluation error", str, true);
                            return;
                        }

                        parameter.Value = res.Value;
                        toRemove.Add(exp);
                        knowns.Add(parameter);
                    }
                }

                if (!toRemove.Any())
                {
                    Global.Error("Restore expression", "Can not compute parameters that depend on each other.", true);
                    return;
                }

                // Removal is deferred to here because the list is being enumerated above.
                toRemove.ForEach(e => expressions.Remove(e));
                toRemove.Clear();
            }
        }

        
    }
}
