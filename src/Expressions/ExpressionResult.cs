/*
 * Carries either a computed value or an error flag with a message.
 */
namespace DASY.Expressions
{
    internal struct ExpressionResult
    {
        public bool Error { get; set; }

        public string ErrorMessage { get; set; }

        public double Value { get; set; }
    }
}
