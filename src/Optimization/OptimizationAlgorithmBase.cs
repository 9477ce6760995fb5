using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DASY.Optimization.GeneticAlgorithm;
using DASY.UI;
using DASY.UI.Optimization;
using DASY.Solver;

namespace DASY.Optimization
{
    abstract class OptimizationAlgorithmBase
    {
        /// <summary>
        /// The concrete algorithm is always SPEA2Plus here.
        /// </summary>
        public static void NewOptimization(Model model)
        {
            // We use it just to call NewOptimization method. This call creates new object, though.
            OptimizationAlgorithmBase algorithm = new SPEA2Plus();
            
            algorithm.Model = model;
            algorithm.NewOptimization();
        }

        public abstract string Name { get; }
        public abstract IEnumerable<AlgorithmOption> Options { get; }
        public abstract bool CheckOptions();

        protected List<Parameter> AllParameters { get; private set; }
        protected Model Model { get; private set; }
        protected ModelHelper ModelHelper { get; private set; }
        protected List<OptimizationObjective> Objectives { get; private set; }
        protected List<Parameter> Variables { get; private set; }

        private Dictionary<Parameter, bool> InitialKnown { get; set; }
        private Dictionary<Parameter, double> InitialValues { get; set; }

        /// <summary>
        /// Runs on the UI thread; the optimization itself runs on a separate thread started at the
        /// end.
        /// </summary>
        private void NewOptimization()
        {
            var form = new OptimizationForm(Model, this);
            if (form.ShowDialog() == DialogResult.OK)
            {
                var objectives = form.Objectives;
                var variables = form.Variables;

                Objectives = objectives;
                Variables = variables;

                // Find all parameters, and save their current state.
                AllParameters = Model.GetAllParameters().Distinct().ToList();
                InitialValues = AllParameters.ToDictionary(p => p, p => p.Value);
                InitialKnown = AllParameters.ToDictionary(p => p, p => p.IsKnown);

                // Initialize. We assume that the parameters which are left unknown
                // (because they weren't checked) will be simplified as well.
                foreach (var p in AllParameters)
                    p.IsKnown = Variables.Contains(p);

                this.ModelHelper = new ModelHelper(Model);
                this.ModelHelper.UpdateDependentParameters();

                // Auto check exps to minimize user manual work.
                var objectiveParameters = Objectives.Select(o => o.Parameter).ToList();

                List<Parameter> undefinedParams;
                // Parameters that stay undefined, apart from the objectives, are marked known one
                // by one until none are left. Each step re-runs dependency analysis, since marking
                // one can define others.
                while ((undefinedParams = ModelHelper.GetUndefinedParameters().Where(p => !objectiveParameters.Contains(p)).ToList()).Count > 0)
                {
                    var undefinedParameter = undefinedParams.First();

                    undefinedParameter.IsKnown = true;
                    ModelHelper.ParametersData[undefinedParameter].Checked = true;
                    ModelHelper.UpdateDependentParameters();
                }

                // When the options check fails, OnStop is never reached, so the known flags are
                // restored here.
                if (!CheckOptions())
                {
                    foreach (var p in InitialKnown)
                        p.Key.IsKnown = p.Value;
                    form.Dispose();
                    return;
                }

                var optimizationThread = new Thread(() => StartOptimization());
                optimizationThread.Start();
            }
            form.Dispose();
        }

        protected void OnStart(int maxIterationsNum)
        {
            Global.Log("Starting optimization...");
            Global.Log(string.Format("Using {0}.", Name));
            progress = new ProgressDialog(StopOptimization);
            progress.SetMaxIterationsNum(maxIterationsNum);

            // Very messy.
            Program.MainForm.BeginInvoke((MethodInvoker) (() => progress.ShowDialog()));
        }

        ProgressDialog progress;

        /// <summary>
        /// Restores every parameter's value and known flag, then closes the dialog on the main
        /// window's thread, after the posted ShowDialog has run.
        /// </summary>
        protected void OnStop(string message)
        {
            // Restore previous state
            foreach (var p in InitialValues)
            {
                p.Key.Value = p.Value;
                p.Key.IsKnown = InitialKnown[p.Key];
            }


            Global.Log(string.Format("Optimization is finished: {0}", message));
            if (progress != null)
                Program.MainForm.Invoke((MethodInvoker) (() =>
                                                     {
                                                         progress.Close();
                                                         progress.Dispose();
                                                     }));
        }

        protected abstract bool StartOptimization();

        protected abstract void StopOptimization();

        protected void OnUpdateProgress(int iteration)
        {
            if (progress != null)
                progress.SetIteration(iteration);
        }
    }
}
