using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DASY.Optimization.GeneticAlgorithm
{
    /// <summary>
    /// Genetic algorithm that uses SPEA2+ implementation.
    /// </summary>
    class SPEA2Plus : GeneticAlgorithmBase
    {
        /// <summary>
        /// List of options for SPEA2+.
        /// </summary>
        private readonly List<AlgorithmOption> options;

        /// <summary>
        /// List of all solutions.
        /// </summary>
        private List<Genome> allSolutions;

        /// <summary>
        /// Archive based on objective values.
        /// </summary>
        private List<Genome> archiveObjectives;

        /// <summary>
        /// Archive based on variable values.
        /// </summary>
        private List<Genome> archiveVariables;

        /// <summary>
        /// Distances between solutions in objective space.
        /// i - solutions
        /// k - their distance matrix
        /// </summary>
        private double[,] distancesInObjectiveSpace;

        /// <summary>
        /// Number of objective to order solutions by.
        /// </summary>
        private int sortObjective;

        /// <summary>
        /// Constructs an instance of the SPEA2Plus class.
        /// </summary>
        public SPEA2Plus()
        {
            options = new List<AlgorithmOption>
            {
                new AlgorithmOption("Crossover probability [0; 1]", "0.8"),
                new AlgorithmOption("Mutation probability [0; 1]", "0.05"),
                new AlgorithmOption("Population size", "100"),
                new AlgorithmOption("Maximum number of generations", "200"),
                new AlgorithmOption("Number of bits used to encode variable value", "20")
            };
        }

        /// <summary>
        /// Gets name of this optimization algorithm.
        /// </summary>
        public override string Name
        {
            get { return "SPEA2+ Genetic Algorithm"; }
        }

        /// <summary>
        /// Gets list of options of this optimization algorithm (readonly).
        /// </summary>
        public override IEnumerable<AlgorithmOption> Options
        {
            get { return options.AsReadOnly(); }
        }
        
        /// <summary>
        /// Checks correctness of algorithm's options.
        /// </summary>
        /// <returns>True if options are correct, false otherwise.</returns>
        public override bool CheckOptions()
        {
            AlgorithmOption option = options[4];
            int intParamValue;

            // The bit count is capped at 32 per variable, presumably so a decoded gene fits into
            // 32 bits.
            if (!int.TryParse(option.Value, out intParamValue) || intParamValue <= 0 || intParamValue > 32)
            {
                Global.Error("Wrong value", string.Format("Optimization option \"{0}\" must be an integer number: 0 < n <= 32.", option.Name), false);
                return false;
            }

            for (int i = 0; i < 2; i++)
            {
                option = options[i];

                double doubleParamValue;

                if (!double.TryParse(option.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleParamValue))
                {
                    Global.Error("Wrong value", string.Format("Optimization option \"{0}\" must be a number in range (0; 1].", option.Name), false);
                    return false;
                }

                // Both probabilities must lie in (0; 1]. A value of 0 is rejected.
                if (doubleParamValue > 1 || doubleParamValue <= 0)
                {
                    Global.Error("Wrong value", string.Format("Optimization option \"{0}\" must be a number in range (0; 1].", option.Name), false);
                    return false;
                }
            }

            // Population size and generation count must be positive integers.
            for (int i = 2; i < 4; i++)
            {
                option = options[i];

                if (!int.TryParse(option.Value, out intParamValue) || intParamValue <= 0)
                {
                    Global.Error("Wrong value", string.Format("Optimization option \"{0}\" must be an integer number > 0.", option.Name), false);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Starts optimization procedure.
        /// </summary>
        /// <returns>True if optimization finished correctly, false otherwise.</returns>
        protected override bool StartOptimization()
        {
            Crossover = double.Parse(options[0].Value, NumberStyles.Float, CultureInfo.InvariantCulture);
            Mutation = double.Parse(options[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture);
            PopulationSize = int.Parse(options[2].Value);
            GenerationsNum = int.Parse(options[3].Value);
            BitsPerGene = int.Parse(options[4].Value);
            // Each variable takes BitsPerGene consecutive bits of the genome.
            GenomeLength = Variables.Count * BitsPerGene;

            OnStart(GenerationsNum);

            Generations.Add(CreateFirstGeneration());

            archiveObjectives = new List<Genome>();
            archiveVariables = new List<Genome>();

            var stopDescription = string.Empty;
            var hasError = false;
            sortObjective = 0;

            for (var gen = 0; gen < GenerationsNum; gen++)
            {
                OnUpdateProgress(gen + 1);

                // The pool is the current generation plus both archives, with duplicate references
                // removed. Fitness ordering here reflects values from the previous evaluation. New
                // offspring carry whatever fitness Genome initializes them with.
                allSolutions = Generations
                    .Last()
                    .Concat(archiveObjectives)
                    .Concat(archiveVariables)
                    .Distinct()
                    .OrderBy(g => g.Fitness)
                    .ToList();

                if (!UpdateFitness())
                {
                    hasError = true;
                    stopDescription = "Error during fitness evaluation.";
                    break;
                }

                if (Stop)
                {
                    stopDescription = "Stopped by user.";
                    break;
                }

                // The last generation is evaluated but not bred. This leaves allSolutions with
                // fresh fitness for ChooseSolution.
                if (gen == GenerationsNum - 1)
                {
                    stopDescription = "Maximum naumber of generations was reached.";
                    break;
                }

                UpdateArchiveObjectives();
                UpdateArchiveVariables();
                CreateNextGeneration();

                // The objective used to order parents rotates each generation and wraps at
                // Objectives.Count.
                sortObjective++;

                if (sortObjective >= Objectives.Count)
                {
                    sortObjective = 0;
                }
            }

            OnStop(stopDescription);

            // After an evaluation error the fitness values are incomplete, so no solution is
            // chosen and false is returned.
            if (!hasError)
            {
                ChooseSolution(allSolutions);
            }

            return !hasError;
        }

        /// <summary>
        /// Creates new generation using current population.
        /// </summary>
        private void CreateNextGeneration()
        {
            var minMax = Objectives[sortObjective].MinMax;
            // Parents are sorted by the current objective. Multiplying by MinMax flips the order
            // for objectives with negative direction. Only the latest generation is bred here, not
            // the archives.
            var solutions = new List<Genome>(
                Generations.Last().OrderBy(g => g.Objectives[sortObjective] * minMax));

            // The shuffle window is a random fraction between 5% and 10% of half the population.
            var shuffleRange = 0.05 + (Random.NextDouble() * 0.05);
            Shuffle(solutions, shuffleRange);

            // Pairs are taken as (0,1), (2,3), and so on up to PopulationSize. With an odd
            // PopulationSize the last solution has no pair and passes on as it is.
            for (var index1 = 0; index1 + 1 < PopulationSize ; index1 += 2)
            {
                var index2 = index1 + 1;
                var s1 = solutions[index1];
                var s2 = solutions[index2];

                var s1New = new Genome(Variables.Count, BitsPerGene);
                var s2New = new Genome(Variables.Count, BitsPerGene);

                var doCrossover = Random.NextDouble() <= Crossover;

                // One-point crossover with a cut in [1, GenomeLength-1], so each child gets bits
                // from both parents. It is skipped when there is only one variable.
                if (Variables.Count > 1 && doCrossover)
                {
                    var index = Random.Next(1, GenomeLength);
                    Array.Copy(s1.Genes, s1New.Genes, index);
                    Array.Copy(s2.Genes, index, s1New.Genes, index, GenomeLength - index);

                    Array.Copy(s2.Genes, s2New.Genes, index);
                    Array.Copy(s1.Genes, index, s2New.Genes, index, GenomeLength - index);
                }
                else
                {
                    s1.Genes.CopyTo(s1New.Genes, 0);
                    s2.Genes.CopyTo(s2New.Genes, 0);
                }

                // Each bit of each child flips independently with probability Mutation.
                for (var bit = 0; bit < GenomeLength; bit++)
                {
                    var shouldMutate = Random.NextDouble() <= Mutation;

                    if (shouldMutate)
                    {
                        s1New.Genes[bit] = !s1New.Genes[bit];
                    }
                }

                for (var bit = 0; bit < GenomeLength; bit++)
                {
                    var shouldMutate = Random.NextDouble() <= Mutation;

                    if (shouldMutate)
                    {
                        s2New.Genes[bit] = !s2New.Genes[bit];
                    }
                }

                solutions[index1] = s1New;
                solutions[index2] = s2New;
            }

            Generations.Add(solutions);
        }
        
        /// <summary>
        /// Calculates dominance between two solutions.
        /// </summary>
        /// <param name="genome1">First solution.</param>
        /// <param name="genome2">Second solution.</param>
        /// <returns>-1 if first solution is dominated by second, 1 if dominates and 0 if they are non-dominated.</returns>
        private int Dominates(Genome genome1, Genome genome2)
        {
            // Each difference is multiplied by MinMax so that a negative value always means
            // genome1 is better on that objective.
            var diffs = Objectives
                .Select((g, i) => (genome1.Objectives[i] - genome2.Objectives[i]) * g.MinMax)        
                .ToList();

            var hasMinusDiff = diffs.Any(diff => diff < 0);
            var hasPlusDiff = diffs.Any(diff => diff > 0);

            // genome1 dominates when it is no worse on every objective and strictly better on at
            // least one.
            if (hasMinusDiff && diffs.All(diff => diff <= 0))
            {
                return 1;
            }

            if (hasPlusDiff && diffs.All(diff => diff >= 0))
            {
                return -1;
            }

            return 0;
        }
        
        /// <summary>
        /// Shuffles list of solutions to enhance variability.
        /// </summary>
        /// <param name="solutions">List of solutions.</param>
        /// <param name="shuffleRange">
        /// Range in which original solution can be shuffled. Value must be in range (0; 1].
        /// If it is value 1, whole range - list of solutions - is considered.
        /// </param>
        private void Shuffle(List<Genome> solutions, double shuffleRange)
        {
            // Range is shuffleRange × PopulationSize / 2, at least 1. For example, 0.07 × 100 / 2
            // gives 3, so each element swaps with a still-unshuffled index within ±3.
            var range = (int)(shuffleRange * PopulationSize / 2);
            
            if (range <= 0)
            {
                range = 1;
            }

            var shuffled = new HashSet<int>();

            for (var index = 0; index < solutions.Count; index++)
            {
                // Each index takes part in at most one swap. The candidate set always contains the
                // index itself, so it is never empty and a self-swap is allowed.
                if (shuffled.Contains(index))
                {
                    continue;
                }

                var minIndex = Math.Max(0, index - range);
                var maxIndex = Math.Min(solutions.Count - 1, index + range);
                var indexToSwitch = Enumerable
                    .Range(minIndex, maxIndex - minIndex + 1)
                    .Where(i => !shuffled.Contains(i))
                    .ToArray();
                var index2 = indexToSwitch[Random.Next(indexToSwitch.Length)];
                var helper = solutions[index];
                solutions[index] = solutions[index2];
                solutions[index2] = helper;

                shuffled.Add(index);
                shuffled.Add(index2);
            }
        }

        /// <summary>
        /// Updates objective archive.
        /// </summary>
        private void UpdateArchiveObjectives()
        {
            // Indexes with fitness below 1 are exactly the non-dominated solutions.
            var newArchive = allSolutions
                .Select((genome, index) => new { genome, index })
                .Where(gi => gi.genome.Fitness < 1)
                .Select(gi => gi.index)
                .ToList();

            // If there are too few non-dominated solutions, the best-ranked dominated ones fill
            // the archive up to PopulationSize. If there are too many, the most crowded ones are
            // truncated one at a time.
            if (newArchive.Count < PopulationSize)
            {
                var indexes = allSolutions
                    .Select((genome, index) => new { genome, index })
                    .Where(gi => gi.genome.Fitness >= 1)
                    .OrderBy(gi => gi.genome.Fitness)
                    .Select(gi => gi.index)
                    .Take(PopulationSize - newArchive.Count);

                newArchive.AddRange(indexes);
            }
            else if (newArchive.Count > PopulationSize)
            {
                var diameters = new double[Objectives.Count];

                for (var i = 0; i < Objectives.Count; i++)
                {
                    var objectives = allSolutions.Select(s => s.Objectives[i]).ToArray();
                    diameters[i] = Math.Abs(objectives.Max() - objectives.Min());
                }

                var distances = new Dictionary<int, List<KeyValuePair<int, double>>>(newArchive.Count);

                foreach (var index1 in newArchive)
                {
                    // Distances come from the matrix built in UpdateFitness, indexed by position
                    // in allSolutions. That makes this valid only right after UpdateFitness, while
                    // allSolutions is unchanged.
                    var otherSolutions = newArchive.Where(index => index1 != index).Select(index2 => new KeyValuePair<int, double>(index2, distancesInObjectiveSpace[index1, index2]));
                    var dists = otherSolutions.OrderBy(kv => kv.Value).ToList();

                    distances.Add(index1, dists);
                }

                // After each removal, the removed index is dropped from every remaining list, so
                // neighbour rankings stay consistent for the next round.
                while (newArchive.Count > PopulationSize)
                {
                    // Find solution with smallest distances from other in archive
                    var remove = newArchive[0];

                    foreach (var next in newArchive)
                    {
                        if (next == remove)
                        {
                            continue;
                        }

                        // Compares the sorted nearest-neighbour distance lists lexicographically.
                        // The first entry that differs by more than 1E-10 decides, and the
                        // solution with the smaller distance becomes the removal candidate.
                        for (var i = 0; i < distances.Count - 1; i++)
                        {
                            var diff = distances[remove][i].Value - distances[next][i].Value;

                            if (Math.Abs(diff) < Global.ZeroAccuracy)
                            {
                                continue;
                            }

                            if (diff > 0)
                            {
                                // next is closer to remove then current
                                remove = next;
                            }

                            break;
                        }
                    }

                    // remove it from archive
                    newArchive.Remove(remove);
                    distances.Remove(remove);

                    foreach (var kv in distances)
                    {
                        kv.Value.RemoveAll(kv2 => kv2.Key == remove);
                    }
                }
            }

            // Rebuilds the archive in allSolutions order from the surviving indexes.
            archiveObjectives = allSolutions.Where((g, i) => newArchive.Contains(i)).ToList();
        }

        /// <summary>
        /// Updates variable archive.
        /// </summary>
        private void UpdateArchiveVariables()
        {
            var newArchive = allSolutions
                .Select((genome, index) => new { genome, index })
                .Where(gi => gi.genome.Fitness < 1)
                .Select(gi => gi.index)
                .ToList();

            // Same selection as the objective archive, but truncation measures crowding in
            // variable space. Each variable's distance is normalized by its declared MinValue to
            // MaxValue span.
            if (newArchive.Count < PopulationSize)
            {
                var indexes = allSolutions
                    .Select((genome, index) => new { genome, index })
                    .Where(gi => gi.genome.Fitness >= 1)
                    .OrderBy(gi => gi.genome.Fitness)
                    .Select(gi => gi.index)
                    .Take(PopulationSize - newArchive.Count);

                newArchive.AddRange(indexes);
            }
            else if (newArchive.Count > PopulationSize)
            {
                // distances exist in objective space
                // here it is needed to use distances from variable values
                // diameter is range - difference between max and min values
                var diameters = new double[Variables.Count];
                for (var i = 0; i < Variables.Count; i++)
                {
                    diameters[i] = Math.Abs(Variables[i].MaxValue - Variables[i].MinValue);
                }

                var distances = new Dictionary<int, List<KeyValuePair<int, double>>>(newArchive.Count);

                foreach (var index1 in newArchive)
                {
                    var otherSolutions = new List<KeyValuePair<int, double>>(newArchive.Count - 1);
                    foreach (var index2 in newArchive)
                    {
                        if (index1 == index2)
                        {
                            continue;
                        }

                        // Decodes both genomes on every pair, so building this table costs O(n²)
                        // decodings.
                        var v1 = allSolutions[index1].GetVariableValues(Variables);
                        var v2 = allSolutions[index2].GetVariableValues(Variables);
                        var distance = 0.0;

                        for (var i = 0; i < Variables.Count; i++)
                        {
                            distance += Math.Pow((v1[i] - v2[i]) / diameters[i], 2);
                        }

                        distance = Math.Sqrt(distance);
                        otherSolutions.Add(new KeyValuePair<int, double>(index2, distance));
                    }

                    distances.Add(index1, otherSolutions.OrderBy(kv => kv.Value).ToList());
                }

                while (newArchive.Count > PopulationSize)
                {
                    // Find solution with smallest distances from other in archive
                    var remove = newArchive.First();

                    foreach (var next in newArchive)
                    {
                        if (next == remove)
                        {
                            continue;
                        }

                        for (var i = 0; i < distances.Count - 1; i++)
                        {
                            var diff = distances[remove][i].Value - distances[next][i].Value;

                            if (Math.Abs(diff) < Global.ZeroAccuracy)
                            {
                                continue;
                            }

                            if (diff > 0)
                            {
                                // next is closer to remove then current
                                remove = next;
                            }

                            break;
                        }
                    }

                    // remove it from archive
                    newArchive.Remove(remove);
                    distances.Remove(remove);

                    foreach (var kv in distances)
                    {
                        kv.Value.RemoveAll(kv2 => kv2.Key == remove);
                    }
                }
            }

            // make variable genome archive from indexes
            archiveVariables = allSolutions.Where((g, i) => newArchive.Contains(i)).ToList();
        }

        /// <summary>
        /// Updates fitness of solutions of current generation.
        /// </summary>
        /// <returns>True if fitness of current solution is updated succesfully, false otherwise.</returns>
        private bool UpdateFitness()
        {
            /*********************************************
            *   SPEA2+ Fitness is made out of 2 parts:
            *   
            *   1.: raw fitness - sum of strengths of solutions that dominate this solution
            *   2.: distances - distances in objective space from other solutions
            *   
            *   Fitness of solution = part 1 + part 2
            **********************************************/
            var solutions = allSolutions;

            // Objectives of every solution are re-evaluated before dominance is computed. Any
            // failure aborts the whole fitness update, which stops the run.
            if (solutions.Any(genome => !UpdateObjectives(genome)))
            {
                return false;
            }

            // strength of each solution (how many solutions it dominates)
            var strengths = new int[solutions.Count];

            // list of indexes of solutions that dominate i-th solution
            var dominatedByIndexes = new List<int>[solutions.Count];

            for (var index = 0; index < solutions.Count; index++)
            {
                var genome1 = solutions[index];

                var dominatedBy = new List<int>();
                var strength = 0;

                for (var index2 = 0; index2 < solutions.Count; index2++)
                {
                    var genome2 = solutions[index2];

                    if (genome2 == genome1)
                    {
                        continue;
                    }

                    var dominance = Dominates(genome1, genome2);

                    if (dominance == 1)
                    {
                        // dominates genome2
                        strength++;
                    }
                    else if (dominance == -1)
                    {
                        // dominated by genome2
                        dominatedBy.Add(index2);
                    }
                }
                
                dominatedByIndexes[index] = dominatedBy;
                strengths[index] = strength;
            }

            // Raw fitness is the sum of the strengths of every solution that dominates this one. A
            // non-dominated solution gets 0, so its total fitness stays below 1. The archive
            // updates rely on this to pick the non-dominated set.
            var rawFitness = solutions.Select((g, i) => dominatedByIndexes[i].Sum(j => strengths[j])).ToArray();

            // calculate distances
            // distances are normalized by range of each objective
            var diameters = new double[Objectives.Count];
            for (var i = 0; i < Objectives.Count; i++)
            {
                var objectives = solutions.Select(s => s.Objectives[i]).ToArray();
                diameters[i] = Math.Abs(objectives.Max() - objectives.Min());
            }

            var distances = new double[solutions.Count, solutions.Count];
            for (var index = 0; index < solutions.Count; index++)
            {
                for (var index2 = index + 1; index2 < solutions.Count; index2++)
                {
                    var distance = 0.0;

                    for (var d = 0; d < Objectives.Count; d++)
                    {
                        // Each objective difference is divided by that objective's range over all
                        // solutions, so every objective contributes on a comparable scale. If
                        // every solution has the same value for an objective, the diameter is 0
                        // and that objective adds nothing.
                        if (diameters[d] > 0)
                            distance += Math.Pow((solutions[index].Objectives[d] - solutions[index2].Objectives[d]) / diameters[d], 2);
                    }

                    distance = Math.Sqrt(distance);
                    distances[index2, index] = distances[index, index2] = distance;
                }
            }

            // Keeps an unsorted copy because the loop below reorders each row of distances in
            // place, while the archive updates need distancesInObjectiveSpace[a, b] indexed by
            // solution.
            distancesInObjectiveSpace = new double[solutions.Count, solutions.Count];
            Array.Copy(distances, distancesInObjectiveSpace, solutions.Count * solutions.Count);
            
            // Sort arrays to find k smallest distances; k is below the number of solutions.
            var k = Math.Min(Convert.ToInt32(Math.Sqrt(solutions.Count)), solutions.Count - 1);

            // Partial selection sort per row: only the first k + 1 columns end up holding the
            // k + 1 smallest distances in ascending order. The row's zero self-distance is among
            // the candidates, so it takes the first slot.
            for (var index1 = 0; index1 < solutions.Count; index1++)
            {
                for (var i = 0; i <= k; i++)
                {
                    for (var index2 = i + 1; index2 < solutions.Count; index2++)
                    {
                        if (distances[index1, index2] < distances[index1, i])
                        {
                            var temp = distances[index1, i];
                            distances[index1, i] = distances[index1, index2];
                            distances[index1, index2] = temp;
                        }
                    }
                }
            }

            // Distance to the k-th nearest neighbour sits at column k after the partial sort.
            // Adding 2 keeps this term in (0; 0.5], so it never outweighs one unit of raw fitness.
            // For example, a distance of 0 gives 0.5 and a distance of 2 gives 0.25.
            var distsFitness = solutions.Select((g, i) => 1 / (distances[i, k] + 2)).ToArray();
            
            for (var i = 0; i < solutions.Count; i++)
            {
                solutions[i].Fitness = rawFitness[i] + distsFitness[i];
            }
            
            return true;
        }
    }
}
