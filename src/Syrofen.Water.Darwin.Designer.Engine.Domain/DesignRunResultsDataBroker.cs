#region Using Directives

using System;
using System.Data;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Water.Darwin.Designer.ResultReader;

#endregion

namespace Syrofen.Water.Darwin.Designer.Engine.Domain
{
#region DesignRunResultsDataBroker

public class DesignRunResultsDataBroker : DesignerResultRecordDataBrokerBase
{
  #region Factory Methods

  public DesignRunResultsDataBroker(IResultDataConnection resultDataConnection)
    : base(resultDataConnection, "DesignRunResults")
  {
  }

  #endregion

  #region Overriden Methods from Base

  public override object GetValue(int solutionID, int designerRunID, string fieldTypeName, int timeStep)
  {
    // Ignore the timestep entirely.  This result type has no over-time components.

    BinaryOutputFileReader outputFileReader = this.DesignerResultDataConnection.OutputReader(designerRunID);

    if (outputFileReader != null) 
    {
      if (fieldTypeName.Equals("DesignSolutionsCollectionCount"))
      {
        return outputFileReader.HeaderData.NumberOfSolutionsExported;
      }
      else if (fieldTypeName.Equals("DesignSolutionsCollection"))
      {
        return GetDesignSolutionsCollection(outputFileReader);
      }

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

  #region Helpers

  #region Design Solutions Collection

  private object GetDesignSolutionsCollection(BinaryOutputFileReader reader)
  {
    #region Result Collection Setup

    // Local Varaibles
    DataTable   designSolutionsCollection         = null; // DataTable to hold results
    DataRow     designSolutionsCollectionRow      = null; // DataRows matching DataTable columns
    DataColumn  designSolutionsCollection_TotalBenefit;   // Column of results of given name
    DataColumn  designSolutionsCollection_TotalCost;      // Column of results of given name
    DataColumn  designSolutionsCollection_Fitness;        // Column of results of given name
    DataColumn  designSolutionsCollection_SolutionID;     // Column of results of given name
    IResultFieldType resultFieldType  = (IResultFieldType)DesignerResultDataConnection.DomainDataSet.DomainDataSetType().ResultRecordType("DesignRunResults").FieldType("DesignSolutionsCollection"); 
    ICollectionFieldListManager designSolutionsCollectionFieldListManager = NewEmptyCollectionFieldListManager(resultFieldType, CollectionFieldListManagerBase.NullFilterID, out designSolutionsCollection);
  
    // The following lines just bind all the correct table columns to local variables.
    // If, in the future, more data is appended to the end of the table but
    // the order of all these columns is unchanged, then it's very easy
    // to preserve old file version and add new and still have the code
    // here and in the ResultFieldType class work your for newer solution files.
    // This works because we use column names and bind them against this ColumnCollection.
    // As long as we always do this, columns added in the future that we don't access
    // here will still not break old projects.

    designSolutionsCollection_TotalBenefit  = designSolutionsCollection.Columns["DesignSolutionsCollection_TotalBenefit"];
    designSolutionsCollection_TotalCost     = designSolutionsCollection.Columns["DesignSolutionsCollection_TotalCost"];
    designSolutionsCollection_Fitness       = designSolutionsCollection.Columns["DesignSolutionsCollection_Fitness"];
    designSolutionsCollection_SolutionID    = designSolutionsCollection.Columns["DesignSolutionsCollection_SolutionID"];

    #endregion

    #region Get Solutions Count

    int numSolutions = reader.HeaderData.NumberOfSolutionsExported;

    #endregion

    #region Get Summary Results
    SolutionResultsSummaryList solutionResults = reader.HeaderData.SolutionResultsSummaryList;
    #endregion

    #region Combine Results

    designSolutionsCollection.BeginLoadData();

    for (int solutionIndex = 0; solutionIndex < numSolutions; ++solutionIndex)
    {
      SolutionResultsSummary solutionResult = solutionResults[solutionIndex];
      designSolutionsCollectionRow = designSolutionsCollection.NewRow();

      designSolutionsCollectionRow[designSolutionsCollection_SolutionID] = solutionResult.SolutionID;
      designSolutionsCollectionRow[designSolutionsCollection_Fitness]    = (double)solutionResult.Fitness;
      designSolutionsCollectionRow[designSolutionsCollection_TotalCost]  = (double)solutionResult.Cost;
      designSolutionsCollectionRow[designSolutionsCollection_TotalBenefit]  = (double)solutionResult.Benefit;
      

      // Combine the DataRow.
      designSolutionsCollection.Rows.Add(designSolutionsCollectionRow);
    }

    designSolutionsCollection.EndLoadData();

    #endregion

    return designSolutionsCollectionFieldListManager;
  }
  #endregion
  #endregion
}
#endregion
}
