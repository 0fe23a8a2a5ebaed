/*
 * Answers scalar per-solution queries for the design solution results record. GetValue takes the
 * run's open output reader from the shared connection and reads one solution's total cost or total
 * benefit from it. GetValuesOverTime is not supported, since these values have no time series.
 */
#region Using Directives

using System;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Water.Darwin.Designer.ResultReader;

#endregion

namespace Syrofen.Water.Darwin.Designer.Engine.Domain
{
#region DesignSolutionResultsDataBroker

public class DesignSolutionResultsDataBroker : DesignerResultRecordDataBrokerBase
{
  #region Factory Methods

  public DesignSolutionResultsDataBroker(IResultDataConnection resultDataConnection)
    : base(resultDataConnection, "DesignSolutionResults")
  {
  }

  #endregion

  #region Overriden Methods from Base

  public override object GetValue(int solutionID, int designerRunID, string fieldTypeName, int timeStep)
  {
    // Ignore the timestep entirely.  This result type has no over-time components.

    BinaryOutputFileReader outputFileReader = this.DesignerResultDataConnection.OutputReader(designerRunID);

    // A null reader means no reader is registered for this run, for example because Open found no
    // output file, so NaN is returned instead of throwing.
    if (outputFileReader != null) 
    {
      if (fieldTypeName.Equals("DesignSolutionResults_TotalCost"))
      {
        double totalCost = outputFileReader.SolutionData[solutionID].Cost;
        return totalCost;
      }
      else if (fieldTypeName.Equals("DesignSolutionResults_TotalBenefit"))
      {
        double totalBenefit = outputFileReader.SolutionData[solutionID].Benefit;
        return totalBenefit;
      }

      // Any field name other than the two handled above is rejected.
      throw new IndexOutOfRangeException();
    }
    else
    {
      return double.NaN;
    }
  }

  public override Array GetValuesOverTime(int solutionID, int designerRunID, string fieldTypeName)
  {
    throw new NotSupportedException();
  }
  #endregion

}
#endregion
}
