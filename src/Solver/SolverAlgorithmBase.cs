/*
 * Solves a model. The static NewSolution checks the model and splits its expressions into ones to
 * solve and ones that restore other values. It can offer to save the current values as a named
 * set, then hands the split expressions to a steepest-descent algorithm. The instance NewSolution
 * collects the parameters, keeps a value history for each unknown and for an error parameter, runs
 * the subclass's Solve, applies the restore expressions and may plot convergence. Subclasses call
 * StoreParameterValues once per iteration. The error parameter is static, so it is replaced at the
 * start of every solution.
 */
namespace DASY.Solver
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    using DASY.Blocks;
    using DASY.Expressions;
    using DASY.UI;

    abstract class SolverAlgorithmBase
    {
        static Parameter solutionError;

        /// <summary>
        /// Every distinct parameter appearing in the solution expressions, whether known or not.
        /// </summary>
        List<Parameter> solutionParameters;

        List<Expression> restoreExpressions;

        protected List<Expression> Expressions { get; private set; }

        /// <summary>
        /// One history per tracked parameter and one for the error; each StoreParameterValues call
        /// appends one entry to every list, so all lists stay the same length.
        /// </summary>
        protected Dictionary<Parameter, List<double>> Parameters { get; private set; }

        protected List<Parameter> Variables { get; private set; }

        /// <summary>
        /// Returns false without solving when the model is null, fails its check, has no
        /// expressions to solve, or has an expression with no unknowns. silent skips the save
        /// prompt and the progress log lines, but not error messages.
        /// </summary>
        public static bool NewSolution(Model model, bool silent = false, ModelHelper modelHelper = null)
        {
            if (model == null)
            {
                Global.Information("Solve", "No model to solve.");
                return false;
            }

            if (modelHelper == null)
            {
                modelHelper = new ModelHelper(model);
            }

            if (!modelHelper.CheckModel())
            {
                return false;
            }

            List<Expression> solutionExpressions, restoreExpressions;
            ExpressionHelper.SimplifyExpressions(model.GetAllExpressions(), out solutionExpressions, out restoreExpressions);
            if (solutionExpressions.Count == 0)
            {
                Global.Information("Solve", "Model has no relations to solve.");
                return false;
            }

            // An expression whose parameters are all known cannot be solved, so the first one
            // found stops the solution.
            foreach (var ex in solutionExpressions)
            {
                if (ex.GetParameters().All(p => p.IsKnown))
                {
                    Global.Error("Solve", $"There are no unknowns in expression:\n{ex.OriginalExpression}", true);
                    return false;
                }
            }

            if (!silent)
            {
                var originalName = $"Before solution {DateTime.Now:dd_MM_yyyy H_mm_ss}";
                // Names are compared case-insensitively by upper-casing both sides.
                if (model.ParameterSets.Select(p => p.Name.ToUpper()).Contains(originalName.ToUpper()))
                {
                    originalName = Global.GetUniqueName(
                        $"{originalName} ",
                        model.ParameterSets.Select(p => p.Name).ToList());
                }

                var msg = $"Do you want to save current parameter values to parameters values set \"{originalName}\"?";
                var answer = Global.YesNoCancelQuestion("Save parameter values", msg);
                // Only Yes saves the set; No and Cancel both go on to solve.
                if (answer == DialogResult.Yes)
                {
                    model.ParameterSets.Add(new ParametersValuesSet(originalName, model.GetAllParameters()));
                    model.Modified = true;
                }
            }

            if (!silent)
            {
                Global.Log("Starting solution...");
            }

            if (!silent)
            {
                Global.Log("Using Steepest descend solver.");
            }

            var algorithm = new SteepestDescendSolverAlgorithm();
            algorithm.Expressions = solutionExpressions;
            algorithm.restoreExpressions = restoreExpressions;

            var result = algorithm.NewSolution(silent);

            // The model is marked modified whether or not the solution succeeded.
            model.Modified = true;
            return result;
        }

        protected void StoreParameterValues(double error)
        {
            // The restore expressions are applied first, so that the values recorded below reflect
            // them.
            ExpressionHelper.RestoreExpressions(this.solutionParameters, this.restoreExpressions);

            var errors = Parameters[solutionError];
            errors.Add(error);

            // replace the initial placeholder error with the first computed one
            if (errors.Count == 2)
            {
                // For example, the history starts as [0]; the first call from Solve with error 3.5
                // gives [0, 3.5] and then [3.5, 3.5].
                errors[0] = errors[1];
            }

            // Every non-error key gets its parameter's current value, keeping its list aligned
            // with the error list.
            foreach (var pairs in Parameters.Where(k => !k.Key.Equals(solutionError)))
            {
                pairs.Value.Add(pairs.Key.Value);
            }
        }

        /// <summary>
        /// Expects Expressions and restoreExpressions to have been set by the static NewSolution.
        /// </summary>
        bool NewSolution(bool silent = false)
        {
            // Every parameter of the solution expressions, known or not. Variables keeps only the
            // unknown ones.
            this.solutionParameters = new List<Parameter>();
            this.Expressions.ForEach(ex => this.solutionParameters.AddRange(ex.GetParameters()));
            this.solutionParameters = this.solutionParameters.Distinct().ToList();

            var restoreParameters = new List<Parameter>();
            this.restoreExpressions.ForEach(ex => restoreParameters.AddRange(ex.GetParameters()));

            this.Parameters = new Dictionary<Parameter, List<double>>();
            solutionError = new Parameter("Error");
            this.Parameters.Add(solutionError, new List<double>());
            // Only unknown parameters are tracked, including those that appear only in restore
            // expressions; known values do not change during solving.
            foreach (var p in this.solutionParameters.Concat(restoreParameters).Distinct().Where(p => !p.IsKnown))
            {
                this.Parameters.Add(p, new List<double>());
            }

            // Variables holds only unknowns from the solution expressions; unknowns that appear
            // only in restore expressions are recorded but are not in this list.
            this.Variables = this.solutionParameters.Where(p => !p.IsKnown).ToList();
            // Records the starting values with a placeholder error of 0, so every history begins
            // before the first iteration.
            this.StoreParameterValues(0);

            var result = this.Solve();

            ExpressionHelper.RestoreExpressions(this.solutionParameters, this.restoreExpressions);

            var showPlot = false;
            // After an error the plot is offered even in silent mode.
            if (result.Error)
            {
                Global.Log($"Solution aborted due to error: {result.Message}");
                var msg = $"Solution aborted due to error: {result.Message}\n\nDo you want to see solution convergence progress?";
                showPlot = Global.YesNoQuestion("Solution is aborted", msg);
            }
            else if (!silent)
            {
                var msg = $"Solution is done in {result.Iterations} iterations.";
                Global.Log(string.IsNullOrEmpty(result.Message) ? msg : $"{msg} Solver message: {result.Message}");
                var msg2 = string.IsNullOrEmpty(result.Message) ?
                    $"{msg}\n\nDo you want to see solution convergence progress?" :
                    $"{msg}.\nSolver message: {result.Message}\n\nDo you want to see solution convergence process?";
                showPlot = Global.YesNoQuestion("Solution is done", msg2);
            }

            if (showPlot)
            {
                var form = new XYPlotForm();
                var x = new List<double>();
                // Every history has the same length, so the first one sets how many iteration
                // indexes go on the x axis.
                for (int i = 0; i < this.Parameters.Values.First().Count; i++)
                {
                    x.Add(i);
                }

                form.DataSets.Add(new XYPlotForm.DataSet { Name = "Iteration", Points = x });

                foreach (var pairs in this.Parameters)
                {
                    form.DataSets.Add(new XYPlotForm.DataSet { Name = pairs.Key.Name, Points = pairs.Value });
                }

                form.Show();
            }

            return !result.Error;
        }

        protected abstract SolverResult Solve();
    }
}
