#region Using Directives

using System;
using System.Data;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Water.Darwin.Designer.ResultReader;

#endregion

namespace Syrofen.Water.Darwin.Designer.Engine.Domain
{
#region DesignRehabGroupResultsDataBroker

/// <summary>
/// Exposes the rehabilitation action and cost of each pipe in rehab groups as fields of the
/// "DesignRehabGroupResults" record.
/// </summary>
public class DesignRehabGroupResultsDataBroker : DesignerResultRecordDataBrokerBase
{
  #region Factory Methods

  public DesignRehabGroupResultsDataBroker(IResultDataConnection resultDataConnection)
    : base(resultDataConnection, "DesignRehabGroupResults")
  {
  }

  #endregion

  #region Overriden Methods from Base

  /// <summary>
  /// timeStep is never read. With no open reader, NaN is returned; an unhandled field name throws
  /// IndexOutOfRangeException.
  /// </summary>
  public override object GetValue(int solutionID, int designerRunID, string fieldTypeName, int timeStep)
  {
    // Ignore the timestep entirely.  This result type has no over-time components.

    BinaryOutputFileReader outputFileReader = this.DesignerResultDataConnection.OutputReader(designerRunID);

    if (outputFileReader != null) 
    {
      // This count must equal the number of rows the collection method builds. Both use the same
      // pipeRehab filter, so change them together.
      if(fieldTypeName.Equals("RehabGroupResultCollectionCount"))
      {
        int total = 0;
        PipeGroupList pipeGroupList = outputFileReader.SolutionData[solutionID].PipeGroupList;
         
        // Count all cipe groups where designType == pipeRehab.
        for ( int index = 0; index < pipeGroupList.Count; index++)
        {
          if (pipeGroupList[index].DesignType == DesignType.pipeRehab)
          {
            PipeAttributesList pipeAttributesList = pipeGroupList[index].Pipes;
            
            total += pipeAttributesList.Count;
          }
        }
        return total;
      }
      else if (fieldTypeName.Equals("RehabGroupResultCollection"))
      {
        return GetRehabGroupResultCollection(outputFileReader, solutionID);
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

  #region Rehab Group Result Collection

  /// <summary>
  /// Adds one row for each pipe in every pipeRehab group and skips groups of any other design type.
  /// solutionID indexes SolutionData directly.
  /// </summary>
  private object GetRehabGroupResultCollection(BinaryOutputFileReader reader, int solutionID)
  {
    #region Result Collection Setup

    // Local Varaibles
    DataTable   rehabGroupResultCollection            = null; // DataTable to hold results
    DataRow     rehabGroupResultCollectionRow         = null; // DataRows matching DataTable columns
    DataColumn  rehabGroupResultCollection_Cost;              // Column of results of given name
    DataColumn  rehabGroupResultCollection_DesignRehabActionID;  // Column of results of given name
    DataColumn  rehabGroupResultCollection_PipeID;            // Column of results of given name
    DataColumn  rehabGroupResultCollection_RehabGroupID;      // Column of results of given name
    
    // Get the table we need to populate.
    IResultFieldType resultFieldType  = (IResultFieldType)DesignerResultDataConnection.DomainDataSet.DomainDataSetType().ResultRecordType("DesignRehabGroupResults").FieldType("RehabGroupResultCollection"); 
    ICollectionFieldListManager rehabGroupResultCollectionFieldListManager = NewEmptyCollectionFieldListManager(resultFieldType, CollectionFieldListManagerBase.NullFilterID, out rehabGroupResultCollection);
  
    // The following lines just bind all the correct table columns to local variables.
    // If, in the future, more data is appended to the end of the table but
    // the order of all these columns is unchanged, then it's very easy
    // to preserve old file version and add new and still have the code
    // here and in the ResultFieldType class work your for newer solution files.
    // This works because we use column names and bind them against this ColumnCollection.
    // As long as we always do this, columns added in the future that we don't access
    // here will still not break old projects.

    rehabGroupResultCollection_Cost                   = rehabGroupResultCollection.Columns["RehabGroupResultCollection_Cost"];
    rehabGroupResultCollection_DesignRehabActionID       = rehabGroupResultCollection.Columns["RehabGroupResultCollection_DesignRehabActionID"];
    rehabGroupResultCollection_PipeID                 = rehabGroupResultCollection.Columns["RehabGroupResultCollection_PipeID"];
    rehabGroupResultCollection_RehabGroupID           = rehabGroupResultCollection.Columns["RehabGroupResultCollection_RehabGroupID"];

    #endregion
    #region Get Pipe Group Results
    PipeGroupList pipeGroupList = reader.SolutionData[solutionID].PipeGroupList;
    #endregion

    #region Combine Results

    rehabGroupResultCollection.BeginLoadData();
    for (int pipeGroupIdx = 0; pipeGroupIdx < pipeGroupList.Count; ++pipeGroupIdx)
    {
      PipeGroup pipeGroup = pipeGroupList[pipeGroupIdx];

      // Only calculate rehabilitated pipes.
      if (pipeGroup.DesignType == DesignType.pipeRehab)
      {
        PipeAttributesList pipesInGroup = pipeGroupList[pipeGroupIdx].Pipes;

        for (int member = 0; member < pipesInGroup.Count; ++member)
        {
          PipeAttributes pipeInGroup = pipesInGroup[member];

          rehabGroupResultCollectionRow = rehabGroupResultCollection.NewRow();

          // Identity Information
          rehabGroupResultCollectionRow[rehabGroupResultCollection_RehabGroupID]         = pipeGroup.PipeGroupID;
          rehabGroupResultCollectionRow[rehabGroupResultCollection_PipeID]              = pipeInGroup.PipeID;

          // Results
          rehabGroupResultCollectionRow[rehabGroupResultCollection_DesignRehabActionID] = pipeGroup.RehabOption;
          rehabGroupResultCollectionRow[rehabGroupResultCollection_Cost]                = pipeInGroup.Cost;
          

          rehabGroupResultCollection.Rows.Add(rehabGroupResultCollectionRow);
        }
      }
    }

    rehabGroupResultCollection.EndLoadData();

    #endregion


    return rehabGroupResultCollectionFieldListManager;
  }
  #endregion

  #endregion

}
#endregion
}
