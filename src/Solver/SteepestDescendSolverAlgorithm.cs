/*
 * Minimizes the sum of squares of all expression values over the variables by steepest descent
 * with a numerical gradient. Each iteration evaluates the objective at x and takes a
 * forward-difference gradient, which it normalizes. It then halves a trial step from 0.5 until the
 * objective drops, fits a parabola through three points on that line, and keeps whichever step
 * gives the lower value. Every evaluation writes its trial point into the Variables' Value, so the
 * shared variables change throughout the run. The solver stops on an evaluation error, a zero
 * gradient, a too-small step, a change below SolutionTolerance, or the iteration limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DASY.Expressions;

namespace DASY.Solver
{
    class SteepestDescendSolverAlgorithm : SolverAlgorithmBase
    {
        #region Protected Methods

        protected override SolverResult Solve()
        {
            var gradG = new double[this.Variables.Count];
            var x = new double[this.Variables.Count];
            var xTemp = new double[x.Length];
            var result = new SolverResult(this.Variables.Count);

            for (int i = 0; i < this.Variables.Count; i++)
            {
                x[i] = this.Variables[i].Value;
            }
            
            // The result starts with the initial values, so even an early return reports a
            // complete parameter set.
            for (int i = 0; i < this.Variables.Count; i++)
            {
                result.Parameters.Add(this.Variables[i], x[i]);
            }

            // Every variable must be a key of Parameters; otherwise the solver fails before any
            // evaluation, listing the offenders as, for example, "a, b".
            var wrongParameters = this.Variables.Where((p) => !this.Parameters.Keys.Contains(p)).ToArray();
            if (wrongParameters.Any())
            {
                result.Error = true;
                result.Message = string.Format(
                    "Some parameters are not in the specified parameters network:\n\n{0}",
                    wrongParameters.Select((p) => p.Name).Aggregate((w, n) => w + ", " + n));
                return result;
            }

            for (int j = 1; j <= Settings.MaxIterationsNumber; j++)
            {
                result.Iterations = j;

                // G(i)
                double g;
                string error = this.ComputeFunction(x, out g);
                if (!string.IsNullOrEmpty(error))
                {
                    result.Error = true;
                    result.Message = error;                    
                    return result;
                }
                                
                // gradG(i).
                error = this.ComputeGradient(x, g, ref gradG);                
                if (!string.IsNullOrEmpty(error))
                {
                    result.Error = true;
                    result.Message = error;
                    return result;
                }

                // Find normalized gradG.
                var normGrad = Math.Sqrt(gradG.Select((d) => d * d).Sum()); // Euclidian norma of gradG
                // A gradient norm below ZeroAccuracy is treated as a stationary point; the solver
                // returns the current x as a result without Error.
                if (Math.Abs(normGrad) < Global.ZeroAccuracy)
                {
                    result.Message = "Gradient is zero.";
                    return result;
                }

                // After normalizing, the direction is a unit vector, so a step s moves x a
                // Euclidean distance of exactly s.
                for (int i = 0; i < gradG.Length; i++)
                {
                    gradG[i] = gradG[i] / normGrad;
                }

                // Temporary step
                double s = 0.5;
                double gTemp;
                for (int i = 0; i < x.Length; i++)
                {
                    xTemp[i] = x[i] - s * gradG[i];
                }

                error = this.ComputeFunction(xTemp, out gTemp);
                if (!string.IsNullOrEmpty(error))
                {
                    result.Error = true;
                    result.Message = error;
                    return result;
                }

                // Backtracking: s goes 0.5, 0.25, 0.125, and so on, until the objective falls
                // strictly below g. If s drops under SolutionTolerance first, the solver stops
                // without Error.
                while (gTemp >= g)
                {
                    s = s / 2;
                    for (int i = 0; i < x.Length; i++)
                    {
                        xTemp[i] = x[i] - s * gradG[i];
                    }

                    error = this.ComputeFunction(xTemp, out gTemp);
                    if (!string.IsNullOrEmpty(error))
                    {
                        result.Error = true;
                        result.Message = error;
                        return result;
                    }

                    if (s < Settings.SolutionTolerance)
                    {
                        result.Message = "Step is too small, no likely improvement.";
                        return result;
                    }
                }

                // The objective is now known at three points along the line: g at 0, tempFunc at
                // s/2 and gTemp at s.
                double tempLambda = s / 2;
                for (int i = 0; i < x.Length; i++)
                {
                    xTemp[i] = x[i] - tempLambda * gradG[i];
                }

                double tempFunc;
                error = this.ComputeFunction(xTemp, out tempFunc);
                if (!string.IsNullOrEmpty(error))
                {
                    result.Error = true;
                    result.Message = error;
                    return result;
                }

                // a and b are the slopes over the two halves, and c is their second divided
                // difference. dLambda is the vertex of the parabola through the three points.
                // Example: for an objective of (λ-0.2)² with s=0.25, a=-0.275, b=-0.025 and c=1,
                // which gives dLambda=0.2, the exact minimum.
                double a = (tempFunc - g) / tempLambda;
                double b = (gTemp - tempFunc) / (s - tempLambda);
                double c = (b - a) / s;

                double dLambda = 0.5 * (tempLambda - a / c);                

                for (int i = 0; i < x.Length; i++)
                {
                    xTemp[i] = x[i] - dLambda * gradG[i];
                }

                double fd;
                error = this.ComputeFunction(xTemp, out fd);
                if (!string.IsNullOrEmpty(error))
                {
                    result.Error = true;
                    result.Message = error;
                    return result;
                }

                // Whichever of the fitted vertex and the backtracked step gives the lower
                // objective is taken; ties go to s.
                double gMin = Math.Min(fd, gTemp);
                double d = (fd < gTemp) ? dLambda : s;

                for (int i = 0; i < x.Length; i++)
                {
                    x[i] = x[i] - d * gradG[i];
                    result.Parameters[this.Variables[i]] = x[i];
                }

                // diff is the drop in objective for this iteration, passed to StoreParameterValues
                // and used as the convergence test.
                double diff = Math.Abs(gMin - g);
                this.StoreParameterValues(diff);

                if (diff < Settings.SolutionTolerance)
                {
                    return result;
                }
            }

            result.Message = string.Format("Maximum number of iterations ({0}) is reached.", Settings.MaxIterationsNumber);
            return result;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns null on success and an error text otherwise. The values are written into the
        /// Variables first, so they stay set after the call. Every expression is evaluated, and the
        /// messages of all failed ones are joined by newlines. g is zero only when every expression
        /// evaluates to zero.
        /// </summary>
        private string ComputeFunction(double[] values, out double g)
        {
            g = 0;

            for (int i = 0; i < this.Variables.Count; i++)
            {
                this.Variables[i].Value = values[i];
            }

            var results = new List<ExpressionResult>();
            this.Expressions.ForEach(ee => results.Add(ee.Evaluate()));

            if (results.Any((r) => r.Error))
            {
                var text = results.Where((r) => r.Error).Select((r) => r.ErrorMessage).Aggregate((w, n) => w + "\n" + n);
                return string.Format("Can not evaluate some expression(s):\n\n{0}", text);
            }

            g = results.Select((r) => r.Value * r.Value).Sum();
            return null;
        }

        /// <summary>
        /// Forward differences: each coordinate is raised by NumericalDifferentiationStep,
        /// evaluated, and restored before the next one, so the gradient costs one evaluation per
        /// variable beyond the given g. Afterwards the Variables hold the last perturbed point, not
        /// values.
        /// </summary>
        private string ComputeGradient(double[] values, double g, ref double[] gradG)
        {
            var tempValues = new double[values.Length];
            values.CopyTo(tempValues, 0);

            for (int i = 0; i < values.Length; i++)
            {
                tempValues[i] += Settings.NumericalDifferentiationStep;

                double tempG;
                var error = this.ComputeFunction(tempValues, out tempG);
                if (!string.IsNullOrEmpty(error))
                {
                    return error;
                }

                gradG[i] = (tempG - g) / Settings.NumericalDifferentiationStep;
                tempValues[i] = values[i];
            }

            return null;
        }

        #endregion
    }
}
