/*
 * Checks that the relation parser keeps operator order, unary minus, an undefined tangent and
 * culture-independent decimals, and checks the messages that ExpressionHelper.RestoreExpressions
 * gives for a binding of a known parameter and for bindings that depend on each other.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

using DASY.Expressions;
using DASY.Expressions.Operations;
using DASY.UI;
using Xunit;

namespace DASY.Tests
{
    public class ExpressionTests
    {
        [Fact]
        public void RelationsAreReadLeftToRightWithTheirSignsAndDecimalPoints()
        {
            var parser = new Parser(null);
            Func<string, ExpressionResult> value = relation => parser.Parse(relation).Evaluate();

            // 8/2*2 gives 8 and 1 - 2 + 3 gives 2, so operators of equal rank apply left to right.
            Assert.Equal(8, value("8/2*2 = 0").Value);
            Assert.Equal(2, value("1 - 2 + 3 = 0").Value);
            Assert.Equal(-3, value("-(1 + 2) = 0").Value);
            // The tangent at minus pi over two is flagged through Error.
            Assert.True(value("tan(-1.5707963267948966) = 0").Error);

            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German settings use a decimal comma, yet 0.5 still reads as one half; the old
            // culture is restored in finally so later tests see the usual one.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(0.5, value("0.5 = 0").Value);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void RestoringReportsABindingOfAKnownParameterAndBindingsThatWaitForEachOther()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                var parser = new Parser(null);
                var known = (OperationsFactory.OperationExpression)parser.Parse("k = 1");
                ((ParameterExpression)known.Operand1).Parameter.IsKnown = true;
                Expression[] bindings = { known, parser.Parse("c = 2") };
                Assert.Equal(new[] { "Restore expression: Can not set value for known parameter." },
                             Ui.Answer(DialogResult.OK, () => ExpressionHelper.RestoreExpressions(new Parameter[0], bindings)));

                // a = b and b = a each wait for the other, so neither can be computed.
                bindings = new[] { parser.Parse("a = b"), parser.Parse("b = a") };
                Assert.Equal(new[] { "Restore expression: Can not compute parameters that depend on each other." },
                             Ui.Answer(DialogResult.OK, () => ExpressionHelper.RestoreExpressions(new Parameter[0], bindings)));
            }
        }
    }
}
