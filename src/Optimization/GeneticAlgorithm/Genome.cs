/*
 * Encodes candidate values for a list of variables as one flat bit array, bitsPerGene bits per
 * gene in gene order, and decodes each gene to a number within its variable's range.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DASY.Optimization.GeneticAlgorithm
{
  internal class Genome
  {
    /// <summary>
    /// The number of values a gene can hold, from this genome's own bitsPerGene.
    /// </summary>
    private readonly int pow2;
    private static int solutionsNum;

    private readonly int bitsPerGene;
    private readonly int numberOfGenes;

    public Genome(int numberOfGenes, int bitsPerGene)
    {
      // IDs come from a static counter shared by all genomes, so each new genome takes the next
      // number.
      ID = solutionsNum++;

      this.numberOfGenes = numberOfGenes;
      this.bitsPerGene = bitsPerGene;
      this.Genes = new bool[bitsPerGene * numberOfGenes];
      this.Objectives = null;

      this.pow2 = 1 << bitsPerGene;
    }

    public double Fitness { get; set; }
    public bool[] Genes { get; private set; }
    public int ID { get; private set; }
    public double[] Objectives { get; set; }
    public Dictionary<Parameter, double> Parameters { get; set; }

    public double[] GetVariableValues(IList<Parameter> variables)
    {
      var geneValue = new int[1];
      var tempBools = new bool[this.bitsPerGene];
      var doubles = new double[this.numberOfGenes];

      for (int i = 0; i < this.numberOfGenes; i++)
      {
        // convert the gene's bits to an integer
        Array.Copy(this.Genes, i * this.bitsPerGene, tempBools, 0, this.bitsPerGene);
        // BitArray.CopyTo packs the gene's first bit as the lowest bit of the integer.
        var bools = new BitArray(tempBools);
        bools.CopyTo(geneValue, 0);

        // assign variable
        double min = variables[i].MinValue;
        double max = variables[i].MaxValue;
        // For gene value v the result is min + v*(max-min)/2^bits, which runs from min up to one
        // step below max; for example, 3 bits with min 0 and max 8 give steps of 1 and values 0 to
        // 7.
        doubles[i] = min + geneValue[0] * ((max - min) / this.pow2);
      }

      return doubles;
    }
  }
}
