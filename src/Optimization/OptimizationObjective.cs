/*
 * Holds a parameter that is fixed at construction, along with a settable MinMax integer that
 * starts at 1.
 */
namespace DASY.Optimization
{
  internal class OptimizationObjective
  {
    private readonly Parameter parameter;

    public OptimizationObjective(Parameter parameter)
    {
      this.parameter = parameter;
      this.MinMax = 1;
    }

    public int MinMax { get; set; }

    public Parameter Parameter
    {
      get { return this.parameter; }
    }
  }
}
