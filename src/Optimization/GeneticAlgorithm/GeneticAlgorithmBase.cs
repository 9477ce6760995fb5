using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using DASY.UI;
using DASY.Solver;

namespace DASY.Optimization.GeneticAlgorithm
{
    /// <summary>
    /// Represents genetic algorithm used in optimization module. 
    /// </summary>
    abstract class GeneticAlgorithmBase : OptimizationAlgorithmBase
    {
        /// <summary>
        /// Number of bits used to represent a parameter value as an integer.
        /// </summary>
        /// <remarks>
        /// Parameter can be double, but we always work with integer conversion of parameter
        /// - we can convert parameter value to int as int = (int)(doubleValue / step) and convert back as
        /// double = step * intValue.
        /// </remarks>
        protected int BitsPerGene { get; set; }

        /// <summary>
        /// Probability of crossover.
        /// </summary>
        protected double Crossover { get; set; }

        /// <summary>
        /// Number of generated populations.
        /// </summary>
        protected int GenerationsNum { get; set; }

        /// <summary>
        /// Genome length - simply number of variables (because we don't have "don't care" values).
        /// </summary>
        protected int GenomeLength { get; set; }

        /// <summary>
        /// Probability of mutation.
        /// </summary>
        protected double Mutation { get; set; }

        /// <summary>
        /// Population size.
        /// </summary>
        /// <remarks>
        /// Determines number of genomes before crossover and mutation.
        /// </remarks>
        protected int PopulationSize { get; set; }

        /// <summary>
        /// Set when the optimization is stopped.
        /// </summary>
        protected bool Stop { get; private set; }

        /// <summary>
        /// Shows pareto front (a plot with highlighted Pareto set) in a separate window. Allows selection, but
        /// doesn't evaluate objective functions of the selected value.
        /// </summary>
        /// <param name="solutions">Solution to display.</param>
        protected void ChooseSolution(IList<Genome> solutions)
        {
            // Turns the data into one array per objective, indexed by solution, so each objective
            // becomes its own data set in the plot.
            var objectives = new List<double[]>();
            for (int i = 0; i < Objectives.Count; i++)
                objectives.Add(solutions.Select(s => s.Objectives[i]).ToArray());

            var dataSets = Objectives.Select((o, i) => new XYPlotForm.DataSet { Name = o.Parameter.Name, Points = objectives[i], PlotType = XYPlotForm.PlotType.Points } );

            // The form is created and shown on the main UI thread, and the call blocks the
            // optimization thread until it closes.
            Program.MainForm.Invoke((MethodInvoker) (() =>
            {
                var annotation = new System.Windows.Forms.DataVisualization.Charting.CalloutAnnotation { Alignment = System.Drawing.ContentAlignment.MiddleLeft };

                var form = new XYPlotForm() { Text = "Select solution" };
                form.DataSets.AddRange(dataSets);
                form.Chart.Annotations.Add(annotation);
                form.DataPointMouseEnter += (sender, args) =>
                                                {
                                                    // args.Index is a position in the point array and
                                                    // matches the index in solutions, because each data
                                                    // set was built in solution order.
                                                    var solution = solutions[args.Index];
                                                    
                                                    var text = Objectives.Select((o, i) => string.Format("{0} = {1}", o.Parameter.Name,
                                                                                                         solution.Objectives[i]))
                                                                                                 .Aggregate((w,n) => w + '\n' + n);
                                                    annotation.Text = text;
                                                    annotation.AnchorDataPoint = args.DataPoint;
                                                    annotation.Visible = true;
                                                };
                form.DataPointMouseLeave += (sender, args) =>
                {
                    annotation.Visible = false;
                };
                form.DataPointMouseClick += (sender, args) =>
                                                {
                                                    var solution = solutions[args.Index];

                                                    var text = Objectives.Select((o, i) => string.Format("{0} = {1}", o.Parameter.Name,
                                                                                                         solution.Objectives[i]))
                                                                                                 .Aggregate((w, n) => w + '\n' + n);

                                                    var result = Global.YesNoQuestion("Select solution", string.Format("Do you want to select this solution?\n\n{0}", text));
                                                    if (result)
                                                    {
                                                        // Selecting a solution writes the stored values of
                                                        // every parameter for that solution back into the
                                                        // model.
                                                        foreach (var p in AllParameters)
                                                            p.Value = solution.Parameters[p];
                                                        form.Close();
                                                    }
                                                };
                
                form.ShowDialog();
                form.Dispose();
            }));
        }

        ///<summary>
        /// Generates first generation - a collection of randomly created genomes.
        ///</summary>
        protected List<Genome> CreateFirstGeneration()
        {
            // pow2 is the number of values a gene can hold; for example 10 bits gives 1024, so
            // genes range from 0 to 1023. BitsPerGene must stay below 31.
            pow2 = 1 << BitsPerGene;

            var generation = new List<Genome>(PopulationSize);

            for (int i = 0; i < PopulationSize; i++)
                generation.Add(CreateRandomGenome());

            return generation;
        }

        protected override void StopOptimization()
        {
            Stop = true;
        }

        /// <summary>
        /// Recalculates all objectives (in optimization sense) functions and updates the values
        /// in the genome. Also, all parameters in the model are updated.
        /// </summary>
        protected bool UpdateObjectives(Genome genome)
        {
            // Objectives are computed once per genome, so a non-null array means the genome was
            // already evaluated.
            if (genome.Objectives != null)
                return true;

            var values = genome.GetVariableValues(Variables);

            for (int i = 0; i < Variables.Count; i++)
                Variables[i].Value = values[i];

            // Solving overwrites the values of the model parameters. The caller later gets these
            // back through the saved snapshot in OnStop.
            if (!SolverAlgorithmBase.NewSolution(Model, true, ModelHelper))
            {
                Global.Error("Genetic Algorithm",
                             "Error while evaluating fitness function.", true);
                return false;
            }

            genome.Objectives = Objectives.Select(g => g.Parameter.Value).ToArray();
            genome.Parameters = AllParameters.ToDictionary(p => p, p => p.Value);
            return true;
        }

        private Genome CreateRandomGenome()
        {
            var genome = new Genome(Variables.Count, BitsPerGene);

            var val = new int[1];
            var bit = new bool[32]; // For calculation purpose

            for (int i = 0; i < Variables.Count; i++)
            {
                // The value is drawn from 0 to pow2 - 1, and its lowest BitsPerGene bits, least
                // significant first, are copied into the gene slot for variable i.
                val[0] = (int)(Random.NextDouble() * pow2);
                var ba = new BitArray(val);
                ba.CopyTo(bit, 0);
                Array.Copy(bit, 0, genome.Genes, i * BitsPerGene, BitsPerGene);
            }

            return genome;
        }

        /// <summary>
        /// System.Random is not thread-safe, so it should be used only from the optimization
        /// thread.
        /// </summary>
        protected readonly Random Random = new Random();
        private int pow2;

        protected readonly List<List<Genome>> Generations = new List<List<Genome>>();
    }
}
