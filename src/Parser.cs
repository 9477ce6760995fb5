/*
 * Turns an equation string into an expression tree whose value is the left side minus the right
 * side. Each side goes through a pipeline that rewrites recognised pieces of text into placeholder
 * names of the form {n`}`, storing the Expression built for each name in a shared dictionary. The
 * pipeline handles function calls first, then parameter names, then numeric literals, and finally
 * parenthesised groups and binary operators, which are folded together until the whole text is one
 * placeholder. Function arguments are parsed by re-entering the same pipeline, so every level
 * shares one placeholder counter and one dictionary. Failures are reported through Global.Error
 * and surface as a null result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DASY.Expressions;
using DASY.Expressions.Functions;
using DASY.Expressions.Operations;
using System.Linq;

namespace DASY
{
    /// <summary>
    /// Keeps its parameter table across calls to Parse, so a name met in one equation maps to the
    /// same ParameterExpression in later ones, while the placeholder dictionary is cleared at the
    /// start of each call.
    /// </summary>
    internal class Parser
    {
        /// <summary>
        /// Groups of equal priority, scanned in this order on every reduction pass, so '^' is
        /// combined before '*' and '/', which are combined before '+' and '-'. Within a group the
        /// leftmost operator is combined first, so "a-b+c" is (a-b)+c.
        /// </summary>
        private static readonly string[] Operators = new[] {"^", "*/", "+-"};
        /// <summary>
        /// Each known Parameter mapped to the single ParameterExpression used for it;
        /// ProcessParameters adds any name it does not find, so the table grows over the parser's
        /// lifetime.
        /// </summary>
        private readonly Dictionary<Parameter, ParameterExpression> parameters;
        /// <summary>
        /// Placeholder name such as "{4}" mapped to the Expression it stands for; Split removes
        /// operands as it combines them, so a finished side is the entry whose key equals the whole
        /// rewritten text.
        /// </summary>
        private readonly Dictionary<string, Expression> expressions = new Dictionary<string, Expression>();
        /// <summary>
        /// Text exactly as passed to Parse, spaces included, used in error messages and stored on
        /// the result.
        /// </summary>
        private string initialExpression;
        /// <summary>
        /// Placeholder counter; Parse does not reset it, so numbers keep rising across calls while
        /// staying unique within one parse.
        /// </summary>
        private int numberOfReplacedExpressions;

        /// <summary>
        /// A null sequence gives an empty table; a Parameter listed twice makes Dictionary.Add
        /// throw.
        /// </summary>
        public Parser(IEnumerable<Parameter> parameters)
        {
            this.parameters = new Dictionary<Parameter, ParameterExpression>();
            if (parameters != null)
            {
                foreach (Parameter p in parameters)
                {
                    this.parameters.Add(p, new ParameterExpression(p));
                }
            }
        }

        /// <summary>
        /// Returns the tree for left - right, or null after reporting when the text has no '=',
        /// more than one '=', or a side that fails to parse.
        /// </summary>
        public Expression Parse(string expression)
        {
            expressions.Clear();
            initialExpression = expression;
            // Only spaces are stripped, so tokens and operators sit next to each other for the
            // character scans that follow.
            expression = expression.Replace(" ", string.Empty);
            string[] parts = expression.Split('=');
            if (parts.Length == 2)
            {
                Expression[] sides = new Expression[2];
                // Both sides are parsed before the null check, so errors in each side get
                // reported.
                sides[0] = ParseExpression(parts[0]);
                sides[1] = ParseExpression(parts[1]);
                if (sides.Any(e => e == null))
                {
                    return null;
                }
                // Moves everything to one side: "y=2*x" becomes y - (2*x).
                Expression final = OperationsFactory.CreateOperation('-', sides[0], sides[1]);
                final.OriginalExpression = initialExpression;
                return final;
            }
            if (parts.Length == 1)
            {
                Global.Error("Parsing error", "There is no '=' sign in expression.", false);
                return null;
            }
            Global.Error("Parsing error", "More then one '=' sign in expression.", false);
            return null;
        }

        #region Private methods

        /// <summary>
        /// Returns the index of the ')' matching the '(' at openParenthesisIndex by counting nested
        /// pairs; for "f((a)b)" with the '(' at 1 it returns 6, and it returns -1 if the text ends
        /// before the match.
        /// </summary>
        private int FindClosingParenthesis(string expression, int openParenthesisIndex)
        {
            int depth = 0;
            for (int i = openParenthesisIndex + 1; i < expression.Length; i++)
            {
                char c = expression[i];
                if (c.Equals('('))
                {
                    depth++;
                    continue;
                }
                if (expression[i].Equals(')'))
                {
                    if (depth > 0)
                    {
                        depth--;
                        continue;
                    }
                    if (depth == 0)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Gets the arguments.
        /// </summary>
        /// <param name="expression">
        /// The expression.
        /// </param>
        /// <param name="startIndex">
        /// The start index.
        /// </param>
        /// <param name="endIndex">
        /// The end index.
        /// </param>
        /// <param name="arguments">
        /// The arguments.
        /// </param>
        /// <returns>
        /// "Incorrect expression." if there is an error in expression otherwise returns null.
        /// </returns>
        private string GetArguments(string expression, int startIndex, int endIndex, out List<Expression> arguments)
        {
            arguments = new List<Expression>();
            int depth = 0;
            string argument = string.Empty;
            // Walks the text strictly between the parentheses and splits at commas outside nested
            // parentheses, so "(x,g(1,2))" yields "x" and "g(1,2)"; each piece goes through
            // ParseExpression, which reports a bad argument itself before this method returns its
            // own message.
            for (int i = startIndex + 1; i < endIndex; i++)
            {
                char ch = expression[i];
                if (ch == '(')
                {
                    depth++;
                }
                if (ch == ')')
                {
                    depth--;
                }
                if ((depth == 0 && ch == ',') || i == endIndex - 1)
                {
                    // The last character is added here so the final argument is parsed inside the
                    // loop; when startIndex + 1 equals endIndex the loop never runs and the list
                    // stays empty.
                    if (i == endIndex - 1)
                    {
                        argument += ch;
                    }
                    Expression exp = ParseExpression(argument);
                    if (exp == null)
                    {
                        return "Incorrect expression.";
                    }
                    arguments.Add(exp);
                    argument = string.Empty;
                    continue;
                }
                argument += ch;
            }

            return null;
        }

        /// <summary>
        /// Collects characters leftwards up to and including the nearest '{', so "{1}+{2}" with pos
        /// 3 gives "{1}"; an operator at index 0 gives an empty string, and text that is not a
        /// placeholder comes back as is and fails the lookup in Split.
        /// </summary>
        private string GetLeftOperand(string expression, int pos)
        {
            string ret = string.Empty;
            for (int i = pos - 1; i >= 0; i--)
            {
                ret = expression[i] + ret;
                if (expression[i] == '{')
                {
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Produces "{1}", "{2}" and so on; the doubled braces in the format string are literal
        /// braces.
        /// </summary>
        private string GetNextExpressionReplacement()
        {
            return string.Format("{{{0}}}", ++numberOfReplacedExpressions);
        }

        /// <summary>
        /// Mirror of GetLeftOperand, collecting up to and including the first '}': "{1}+{2}*{3}"
        /// with pos 3 gives "{2}".
        /// </summary>
        private string GetRightOperand(string expression, int pos)
        {
            string ret = string.Empty;
            for (int i = pos + 1; i < expression.Length; i++)
            {
                ret = ret + expression[i];
                if (expression[i] == '}')
                {
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Runs the stages in a fixed order on one piece of text. Functions go first so a name
        /// followed by '(' becomes a call before the parameter stage sees it, and constants come
        /// after parameters because that stage skips digits already wrapped in braces.
        /// </summary>
        private Expression ParseExpression(string expression)
        {
            // An empty side, such as the left of "=5", or an empty function argument ends here.
            if (string.IsNullOrEmpty(expression))
            {
                Global.Error("Parsing error", string.Format("Error in expression:\n{0}", initialExpression), false);
                return null;
            }
            string newExpression;
            string error = ProcessFunctions(expression, out newExpression);
            if (!string.IsNullOrEmpty(error))
            {
                string message = string.Format(
                    "{0}\n\nError while processing functions in expression:\n{1}", error, initialExpression);

                Global.Error("Parsing error", message, false);

                return null;
            }

            expression = newExpression;

            error = ProcessParameters(expression, out newExpression);
            if (!string.IsNullOrEmpty(error))
            {
                string message = string.Format(
                    "{0}\n\nError while processing parameters in expression:\n{1}", error, initialExpression);

                Global.Error("Parsing error", message, false);

                return null;
            }

            expression = newExpression;


            error = ProcessConstants(expression, out newExpression);
            if (!string.IsNullOrEmpty(error))
            {
                string message = string.Format(
                    "{0}\n\nError while processing constants in expression:\n{1}", error, initialExpression);

                Global.Error("Parsing error", message, false);

                return null;
            }


            expression = newExpression;

            Expression exp;
            error = Split(expression, out exp);
            if (!string.IsNullOrEmpty(error))
            {
                Global.Error("Parsing error", string.Format("{0}\n\nError while parsing expression:\n{1}", error, initialExpression), false);
                return null;
            }
            return exp;
        }

        /// <summary>
        /// Replaces constant in expression with name of new expression where constant is added.
        /// </summary>
        private string ProcessConstants(string expression, out string newExpression)
        {
            int pos = -1;
            string nums = string.Empty;
            newExpression = expression;                    
            // Gathers runs of digits and '.'; a run is handled when another character follows or
            // the text ends, which is why the last character does not continue.
            for (int i = 0; i < newExpression.Length; i++)
            {
                char ch = newExpression[i];                
                
                if (char.IsDigit(ch) || ch == '.')
                {
                    if (string.IsNullOrEmpty(nums))
                    {
                        pos = i;
                    }
                    nums = nums + ch;                    
                    if (i < newExpression.Length - 1)
                    {                        
                        continue;
                    }
                }

                if (!string.IsNullOrEmpty(nums))
                {
                    int leftIndex = pos - 1;
                    int rightIndex = pos + nums.Length;
                    // A run enclosed directly by '{' and '}' is the number of a placeholder from
                    // an earlier stage and is left alone.
                    if (leftIndex >= 0 && rightIndex < newExpression.Length)
                    {
                        if (newExpression[leftIndex] == '{' && newExpression[rightIndex] == '}')
                        {
                            nums = string.Empty;
                            pos = -1;
                            continue;
                        }
                    }
                    double num;
                    // Invariant culture makes '.' the decimal separator; a run such as "1.2.3"
                    // fails here.
                    if (!double.TryParse(nums, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
                    {
                        return string.Format("Assumed that \"{0}\" is a number.", nums);
                    }

                    // A '-' is folded into the literal only when it starts the text or follows
                    // '(': "(-3)" becomes "({n})" holding -3, while any other '-' stays a binary
                    // operator for Split.
                    bool neg = pos > 0 && newExpression[pos - 1] == '-' && (pos == 1 || newExpression[pos - 2] == '(');

                    if (neg)
                    {
                        pos--;
                    }

                    newExpression = newExpression.Remove(pos, nums.Length + (neg ? 1 : 0));
                    string repl = GetNextExpressionReplacement();
                    newExpression = newExpression.Insert(pos, repl);
                    // Resumes just after the inserted placeholder; the character that ended the
                    // run is examined again but is not a digit.
                    i = pos + repl.Length - 1;
                    pos = -1;
                    nums = string.Empty;
                    expressions.Add(repl, new NumberExpression(neg ? -num : num));
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces functions in expression with name of new expression where function is added.
        /// </summary>
        private string ProcessFunctions(string expression, out string newExpression)
        {
            int pos = -1;
            string funName = string.Empty;
            newExpression = expression;                    
            for (int i = 0; i < newExpression.Length; i++)
            {
                char ch = newExpression[i];                
                
                // Extends the candidate name while Global.CheckFunctionName accepts it with the
                // next character added; the first rejected character ends the candidate.
                if (Global.CheckFunctionName(funName + ch, true))
                {
                    if (string.IsNullOrEmpty(funName))
                    {
                        pos = i;
                    }
                    funName = funName + ch;                    
                    if (i < newExpression.Length - 1)
                    {                        
                        continue;
                    }
                }

                if (!string.IsNullOrEmpty(funName))
                {
                    // A candidate counts as a call only when the rejected character is '(';
                    // otherwise the name is dropped and its text left for the parameter stage.
                    if (ch == '(')
                    {
                        int closingParenthesis = FindClosingParenthesis(newExpression, i);
                        if (closingParenthesis == -1)
                        {
                            return "Parentheses mismatch.";
                        }
                        
                        List<Expression> arguments;
                        string error = GetArguments(newExpression, i, closingParenthesis, out arguments);
                        if (!string.IsNullOrEmpty(error))
                        {
                            return error;
                        }
                        
                        // The factory chooses by name and argument count; null means nothing with
                        // that count exists.
                        Expression exp = FunctionsFactory.CreateFunction(funName, arguments);
                        if (exp == null)
                        {                            
                            return string.Format("There is no function {0} that takes {1} arguments.", funName, arguments.Count);
                        }

                        bool neg = pos > 0 && newExpression[pos - 1] == '-' && (pos == 1 || newExpression[pos - 2] == '(');
                        if (neg)
                        {
                            pos--;
                        }

                        // Removes from the name start, or the absorbed '-', through the matching
                        // ')', so a call at the start of the text preceded by '-' becomes one
                        // placeholder holding -1 times the call.
                        newExpression = newExpression.Remove(pos, closingParenthesis - pos + 1);
                        string repl = GetNextExpressionReplacement();
                        newExpression = newExpression.Insert(pos, repl);
                        i = pos + repl.Length - 1;

                        Expression final = neg ? OperationsFactory.CreateOperation('*', new NumberExpression(-1), exp) : exp;

                        expressions.Add(repl, final);
                    }                    
                    // Reset after every candidate, whether or not it was a call.
                    funName = string.Empty;
                    pos = -1;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces parameters in expression with name of new expression where parameter is added.
        /// </summary>
        private string ProcessParameters(string expression, out string newExpression)
        {
            int pos = -1;
            string parName = string.Empty;
            newExpression = expression;                    
            for (int i = 0; i < newExpression.Length; i++)
            {
                char ch = newExpression[i];                
                
                if (Global.CheckParameterName(parName + ch, true))
                {
                    if (string.IsNullOrEmpty(parName))
                    {
                        pos = i;
                    }
                    parName = parName + ch;                    
                    if (i < newExpression.Length - 1)
                    {                        
                        continue;
                    }
                }

                if (!string.IsNullOrEmpty(parName))
                {                    
                    // Names match case-insensitively, so "X" and "x" share one Parameter; an
                    // unknown name is added to the table and kept for later calls.
                    Parameter par = parameters.Keys.FirstOrDefault(p => p.Name.ToUpper().Equals(parName.ToUpper()));
                    if (par == null)
                    {
                        par = new Parameter(parName);
                        parameters.Add(par, new ParameterExpression(par));
                    }
                    
                    ParameterExpression pe = parameters[par];
                                        
                    bool neg = pos > 0 && newExpression[pos - 1] == '-' && (pos == 1 || newExpression[pos - 2] == '(');
                    if (neg)
                    {
                        pos--;
                    }

                    newExpression = newExpression.Remove(pos, parName.Length + (neg ? 1 : 0));
                    string repl = GetNextExpressionReplacement();
                    newExpression = newExpression.Insert(pos, repl);
                    i = pos + repl.Length - 1;
                    pos = -1;
                    parName = string.Empty;

                    // Each occurrence gets its own placeholder, but all of them point to the one
                    // ParameterExpression from the table, wrapped in -1 * when a leading '-' was
                    // absorbed.
                    Expression final = neg ? OperationsFactory.CreateOperation('*', new NumberExpression(-1), pe) : pe;
                    
                    expressions.Add(repl, final);
                }
            }
            return null;
        }

        /// <summary>
        /// Splits expression to subexpressions and creates expression tree.
        /// </summary>        
        private string Split(string expression, out Expression result)
        {
            result = null;
            int pos;
            // Collapses parenthesised groups first, leftmost opening first: the inner text is
            // split recursively and its tree stored under a new name, so "({1}+{2})*{3}" becomes
            // "{5}*{3}" before operators are examined.
            while ((pos = expression.IndexOf('(')) != -1)
            {
                int closingParenthesis = FindClosingParenthesis(expression, pos);
                if (closingParenthesis == -1)
                {
                    return "Parentheses mismatch.";
                }
                if (closingParenthesis == pos + 1)
                {
                    return "Empty parentheses.";
                }

                // Only a '-' at index 0 directly before the first '(' is removed together with the
                // group, which is then stored as -1 * group.
                bool neg = pos == 1 && expression[0] == '-';
                                
                Expression subexp;
                string error = Split(expression.Substring(pos + 1, closingParenthesis - pos - 1), out subexp);
                if (!string.IsNullOrEmpty(error))
                {
                    return error;
                }
                if (neg)
                {
                    pos--;
                }
                string repl = GetNextExpressionReplacement();
                // The inner result keeps its own entry in the dictionary; only the new name
                // appears in the text.
                expression = expression.Remove(pos, closingParenthesis - pos + 1);
                expression = expression.Insert(pos, repl);
                expressions.Add(repl, neg ? OperationsFactory.CreateOperation('*', new NumberExpression(-1), subexp) : subexp);
            }

            bool ok = false;
            // Each pass combines one operator (the leftmost of the first group found) with its two
            // neighbouring placeholders into a new placeholder. The loop ends when the whole text
            // is a single known placeholder. If no operator is left and that is not the case, the
            // input is malformed.
            while (!ok)
            {
                bool opFound = false;
                foreach (string operators in Operators)
                {
                    // For "{1}+{2}*{3}" the first pass finds no '^', then '*' at index 7 and
                    // rewrites to "{1}+{4}"; the next pass folds '+' into "{5}", a known key, so
                    // the loop ends.
                    int p = expression.IndexOfAny(operators.ToCharArray());
                    if (p != -1)
                    {
                        opFound = true;
                        string leftName = GetLeftOperand(expression, p);
                        if (string.IsNullOrEmpty(leftName))
                        {
                            return "Can not get left operand.";
                        }
                        Expression left;
                        if (!expressions.TryGetValue(leftName, out left))
                        {
                            return string.Format("Can not get expression with name {0}.", leftName);
                        }
                        string rightName = GetRightOperand(expression, p);
                        if (string.IsNullOrEmpty(rightName))
                        {
                            return "Can not get right operand.";
                        }
                        Expression right;
                        if (!expressions.TryGetValue(rightName, out right))
                        {
                            return string.Format("Can not get expression with name {0}.", rightName);
                        }

                        // The operator character itself is passed; the factory returns null for
                        // one it does not handle.
                        Expression op = OperationsFactory.CreateOperation(expression[p], left, right);
                        if (op == null)
                        {
                            return string.Format("Unknown operator \"{0}\".", expression[p]);
                        }

                        string repl = GetNextExpressionReplacement();
                        // Consumed operands leave the dictionary so that the final text can be
                        // looked up as the single result.
                        expressions.Remove(leftName);
                        expressions.Remove(rightName);
                        expressions.Add(repl, op);
                        // Replaces the left name, the operator and the right name with the new
                        // placeholder, starting where the left operand began.
                        expression = expression.Remove(p - leftName.Length, leftName.Length + rightName.Length + 1);
                        expression = expression.Insert(p - leftName.Length, repl);
                        break;
                    }
                }
                // Text that was a single placeholder from the start is accepted on the first pass
                // without any operator.
                ok = expressions.TryGetValue(expression, out result);
                if (!ok && !opFound)
                {
                    return "Error in expression.";
                }
            }

            return null;
        }
        #endregion
    }
}
