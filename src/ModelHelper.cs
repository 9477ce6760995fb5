/*
 * Collects the simplified expressions and parameters of a model's blocks, leaving out splitter
 * blocks, together with the model's connection expressions, and sorts the parameters into known,
 * dependent and undefined. A parameter is known when its Checked flag in ParametersData is set. It
 * becomes dependent when it is the one unknown left in a block expression, or when a connection
 * expression links it to a known or dependent parameter. CheckModel runs the classification and
 * then reports any parameters it left undefined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DASY.Blocks;
using DASY.Expressions;

namespace DASY
{
  internal class ModelHelper
  {
    /// <summary>
    /// Every parameter seen in a block expression or a block's parameter list, mapped to the block
    /// expressions that contain it; the list is empty for a parameter that appears in no
    /// expression.
    /// </summary>
    private readonly Dictionary<Parameter, List<Expression>> allParameters = new Dictionary<Parameter, List<Expression>>();
    private readonly List<Expression> blocksExpressions = new List<Expression>();
    private readonly List<Expression> connectionsExpressions;
    private readonly List<Parameter> dependentParameters = new List<Parameter>();
    private readonly List<Parameter> knownParameters = new List<Parameter>();
    /// <summary>
    /// A copy of each parameter's flags, value and limits, taken when the parameter is first seen,
    /// with the same keys as allParameters; the classification reads Checked here, not
    /// parameter.IsKnown.
    /// </summary>
    private readonly Dictionary<Parameter, ParameterData> parametersData = new Dictionary<Parameter, ParameterData>();

    public ModelHelper(Model model)
    {
      foreach (var block in model.Blocks.Where(b => !(b is SplitterBlock)))
      {
        List<Expression> allExpressions;
        List<Expression> invalidExpressions;
        if (!ExpressionHelper.SimplifyExpressions(block.BlocksExpressions, out allExpressions, out invalidExpressions))
        {
          break;
        }

        this.blocksExpressions.AddRange(allExpressions);
        foreach (var expression in allExpressions)
        {
          foreach (var parameter in expression.GetParameters())
          {
            // A parameter shared by several expressions or blocks gets one entry and its data is
            // copied only the first time; later expressions are only appended to its list.
            if (!this.allParameters.ContainsKey(parameter))
            {
              this.allParameters.Add(parameter, new List<Expression>());
              this.parametersData.Add(parameter,
                                      new ParameterData
                                        {
                                          Checked = parameter.IsKnown,
                                          Value = parameter.Value,
                                          HasLimits =  parameter.HasLimits,
                                          MinValue = parameter.MinValue,
                                          MaxValue = parameter.MaxValue
                                        });
            }
            this.allParameters[parameter].Add(expression);
          }
        }

        // some blocks does not have formulas and has only parameters, save them too
        foreach (var parameter in block.Parameters)
        {
          if (!this.allParameters.ContainsKey(parameter))
          {
            this.allParameters.Add(parameter, new List<Expression>());
            this.parametersData.Add(parameter,
                                    new ParameterData
                                      {
                                        Checked = parameter.IsKnown,
                                        Value = parameter.Value,
                                        HasLimits = parameter.HasLimits, 
                                        MinValue = parameter.MinValue, 
                                        MaxValue = parameter.MaxValue
                                      });
          }
        }
      }

      this.connectionsExpressions = model.GetConnectionsExpressions();
    }

    public List<Expression> BlocksExpressions
    {
      get { return this.blocksExpressions; }
    }

    public List<Expression> ConnectionsExpressions
    {
      get { return this.connectionsExpressions; }
    }

    public List<Parameter> DependentParameters
    {
      get { return this.dependentParameters; }
    }

    public Dictionary<Parameter, ParameterData> ParametersData
    {
      get { return this.parametersData; }
    }

    /// <summary>
    /// Runs a fresh classification, then returns false and shows an error through Global.Error
    /// listing the undefined parameter names joined by commas, or returns true when none remain.
    /// </summary>
    public bool CheckModel()
    {
      UpdateDependentParameters();

      var undefinedParameters = GetUndefinedParameters();

      if (undefinedParameters.Any())
      {
        string message = String.Format(
          "Model is not fully defined. These parameters are undefined (not known and not dependent):\n\n{0}",
          undefinedParameters.Select(p => p.Name).Aggregate((w, n) => w + ", " + n));
        Global.Error("Model check: parameters", message, false);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Parameters neither known nor dependent after the last UpdateDependentParameters call; before
    /// any call both lists are empty, so every collected parameter is returned.
    /// </summary>
    public List<Parameter> GetUndefinedParameters()
    {
      var undefinedParameters =
        this.allParameters.Keys.Where(p => !this.knownParameters.Contains(p) && !this.dependentParameters.Contains(p)).ToList();

      return undefinedParameters;
    }

    /// <summary>
    /// The classification is rebuilt from scratch. The first pass covers every block expression
    /// and then the known parameters that no block expression holds, and later passes recheck
    /// only the expressions returned for newly dependent parameters. The loop ends once a pass
    /// adds no new dependent, because only new dependents contribute expressions.
    /// </summary>
    public void UpdateDependentParameters()
    {
      // Both lists start empty so that a Checked flag changed in ParametersData since the last run
      // is taken into account.
      this.dependentParameters.Clear();
      this.knownParameters.Clear();

      List<Expression> expressionsToUpdate = new List<Expression>();
      foreach (var expression in this.blocksExpressions)
      {
        expressionsToUpdate.AddRange(UpdateDependentParameters(expression));
      }

      // A known parameter that is in no block expression, such as an input block's, is known as
      // well, and it defines the parameters connected to it.
      foreach (var parameter in this.allParameters.Keys.Where(p => this.parametersData[p].Checked && !this.knownParameters.Contains(p) && !this.dependentParameters.Contains(p)))
      {
        this.knownParameters.Add(parameter);
        expressionsToUpdate.AddRange(PropagateDependentParameter(parameter));
      }

      while (expressionsToUpdate.Count > 0)
      {
        var list = new List<Expression>();
        // Distinct has each queued expression checked once per pass, even when several new
        // dependents queued it.
        foreach (var expression in expressionsToUpdate.Distinct())
        {
          list.AddRange(UpdateDependentParameters(expression));
        }

        expressionsToUpdate = list;
      }
    }

    /// <summary>
    /// Marks as dependent every other parameter that shares a connection expression with the given
    /// one and is not yet known, then recurses from each new dependent to follow a chain of
    /// connections to its end. Returns the new dependents' block expressions, possibly repeated;
    /// the recursion ends because a parameter is added to dependentParameters only once.
    /// </summary>
    private IEnumerable<Expression> PropagateDependentParameter(Parameter parameter)
    {
      var expressions = new List<Expression>();
      foreach (var expression in this.connectionsExpressions)
      {
        if (expression.GetParameters().Contains(parameter))
        {
          var subparameters = expression.GetParameters().Where(p => !p.Equals(parameter) && !this.knownParameters.Contains(p));
          foreach (var subparameter in subparameters)
          {
            // A connected parameter that is itself known but not yet in knownParameters is
            // reported through Global.Error, together with the original texts of its expressions.
            if (this.parametersData[subparameter].Checked)
            {
              string texts = string.Join("\n", this.allParameters[subparameter].Select(e => e.OriginalExpression ?? e.Text));
              string msg = string.Format("Known parameter \"{0}\" can not be dependent. This parameter is involved in following relations:\n\n{1}", subparameter.Name, texts);
              Global.Error("Dependent parameters", msg, true);
            }
            if (!this.dependentParameters.Contains(subparameter))
            {
              this.dependentParameters.Add(subparameter);
              expressions.AddRange(this.allParameters[subparameter]);
              expressions.AddRange(PropagateDependentParameter(subparameter));
            }
          }
        }
      }
      return expressions;
    }

    /// <summary>
    /// Records and propagates the expression's known parameters, and if exactly one parameter is
    /// neither known nor dependent, makes it dependent. Example: in a = b + c with a and b known, c
    /// becomes dependent; with b and c both unknown nothing happens until b turns dependent
    /// elsewhere and a recheck finds c alone.
    /// </summary>
    private IEnumerable<Expression> UpdateDependentParameters(Expression expression)
    {
      var expressionsToUpdate = new List<Expression>();

      var uncheckedParameters =
        expression.GetParameters().Where(p => !this.parametersData[p].Checked && !this.dependentParameters.Contains(p)).ToList();
      var knownParametersInExpression =
        expression.GetParameters().Where(p => this.parametersData[p].Checked && !this.dependentParameters.Contains(p)).ToList();

      foreach (var parameter in knownParametersInExpression)
      {
        if (!this.knownParameters.Contains(parameter))
        {
          this.knownParameters.Add(parameter);
        }
        // Propagation runs again for a parameter that is already known; it then adds no new
        // dependents.
        expressionsToUpdate.AddRange(PropagateDependentParameter(parameter));
      }

      if (uncheckedParameters.Count == 1)
      {
        var parameter = uncheckedParameters.First();
        this.dependentParameters.Add(parameter);
        expressionsToUpdate.AddRange(this.allParameters[parameter]);
        expressionsToUpdate.AddRange(PropagateDependentParameter(parameter));
      }

      return expressionsToUpdate.Distinct();
    }
    
    public class ParameterData
    {
      public bool Checked { get; set; }
      public bool HasLimits { get; set; }
      public double MaxValue { get; set; }
      public double MinValue { get; set; }
      public double Value { get; set; }
    }
  }
}
