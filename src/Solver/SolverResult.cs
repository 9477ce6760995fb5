/*
 * Holds one solver run's outcome: error flag, iteration count, message and a value for each
 * parameter.
 */
using System.Collections.Generic;

namespace DASY.Solver
{
    internal class SolverResult
    {

        #region Properties

        public bool Error { get; set; }

        public int Iterations { get; set; }

        public string Message { get; set; }

        public Dictionary<Parameter, double> Parameters { get { return parameters; } }

        #endregion // Properties

        public SolverResult(int numberOfVariables)
        {
            // Capacity is only preallocated; the dictionary starts empty and is filled through
            // Parameters.
            parameters = new Dictionary<Parameter, double>(numberOfVariables);
        } // Конструктор [õ]

        private readonly Dictionary<Parameter, double> parameters;

    } // SolverResult
}
