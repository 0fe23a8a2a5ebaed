#region Using Directives

using System;
using System.Data;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Support.Library;
using Syrofen.Water.Darwin.Designer.ResultReader;

#endregion

namespace Syrofen.Water.Darwin.Designer.Engine.Domain
{
#region DesignPipeGroupResultsDataBroker

/// <summary>
/// Exposes the new sizes, roughness and costs of pipes in replacement groups as fields of the
/// "DesignPipeGroupResults" record, read from the run's output file.
/// </summary>
public class DesignPipeGroupResultsDataBroker : DesignerResultRecordDataBrokerBase
{
  #region Factory Methods

  public DesignPipeGroupResultsDataBroker(IResultDataConnection resultDataConnection)
    : base(resultDataConnection, "DesignPipeGroupResults")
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
      // pipeReplace filter, so change them together.
      if(fieldTypeName.Equals("DesignGroupResultCollectionCount"))
      {
        int total = 0;
        PipeGroupList pipeGroupList = outputFileReader.SolutionData[solutionID].PipeGroupList;
         
        // Count all cipe groups where designType == pipeReplace.
        for ( int index = 0; index < pipeGroupList.Count; index++)
        {
          if (pipeGroupList[index].DesignType == DesignType.pipeReplace)
          {
            PipeAttributesList pipeAttributesList = pipeGroupList[index].Pipes;
            
            total += pipeAttributesList.Count;
          }
        }
        return total;
      }
      else if (fieldTypeName.Equals("DesignGroupResultCollection"))
      {
        return GetDesignGroupResultCollection(outputFileReader, solutionID);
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

  #region Design Group Result Collection

  /// <summary>
  /// Adds one row for each pipe in every pipeReplace group. Groups of any other design type are
  /// skipped and add no rows. solutionID indexes SolutionData directly.
  /// </summary>
  private object GetDesignGroupResultCollection(BinaryOutputFileReader reader, int solutionID)
  {
    #region Result Collection Setup

    // Local Varaibles
    DataTable   designGroupResultCollection             = null; // DataTable to hold results
    DataRow     designGroupResultCollectionRow          = null; // DataRows matching DataTable columns
    DataColumn  designGroupResultCollection_Diameter;           // Column of results of given name
    DataColumn  designGroupResultCollection_Length;             // Column of results of given name
    DataColumn  designGroupResultCollection_Cost;               // Column of results of given name
    DataColumn  designGroupResultCollection_ManningsN;          // Column of results of given name
    DataColumn  designGroupResultCollection_DarcyWeisbachE;     // Column of results of given name
    DataColumn  designGroupResultCollection_HazenWilliamsC;     // Column of results of given name
    DataColumn  designGroupResultCollection_Material;           // Column of results of given name
    DataColumn  designGroupResultCollection_PipeID;             // Column of results of given name
    DataColumn  designGroupResultCollection_DesignGroupID;      // Column of results of given name
    
    // Get the table we need to populate.
    IResultFieldType resultFieldType  = (IResultFieldType)DesignerResultDataConnection.DomainDataSet.DomainDataSetType().ResultRecordType("DesignPipeGroupResults").FieldType("DesignGroupResultCollection"); 
    ICollectionFieldListManager designGroupResultCollectionFieldListManager = NewEmptyCollectionFieldListManager(resultFieldType, CollectionFieldListManagerBase.NullFilterID, out designGroupResultCollection);
  
    // The following lines just bind all the correct table columns to local variables.
    // If, in the future, more data is appended to the end of the table but
    // the order of all these columns is unchanged, then it's very easy
    // to preserve old file version and add new and still have the code
    // here and in the ResultFieldType class work your for newer solution files.
    // This works because we use column names and bind them against this ColumnCollection.
    // As long as we always do this, columns added in the future that we don't access
    // here will still not break old projects.

    designGroupResultCollection_Diameter          = designGroupResultCollection.Columns["DesignGroupResultCollection_Diameter"];
    designGroupResultCollection_Length            = designGroupResultCollection.Columns["DesignGroupResultCollection_Length"];
    designGroupResultCollection_Cost              = designGroupResultCollection.Columns["DesignGroupResultCollection_Cost"];
    designGroupResultCollection_ManningsN         = designGroupResultCollection.Columns["DesignGroupResultCollection_ManningsN"];
    designGroupResultCollection_DarcyWeisbachE    = designGroupResultCollection.Columns["DesignGroupResultCollection_DarcyWeisbachE"];
    designGroupResultCollection_HazenWilliamsC    = designGroupResultCollection.Columns["DesignGroupResultCollection_HazenWilliamsC"];
    designGroupResultCollection_Material          = designGroupResultCollection.Columns["DesignGroupResultCollection_Material"];
    designGroupResultCollection_PipeID            = designGroupResultCollection.Columns["DesignGroupResultCollection_PipeID"];
    designGroupResultCollection_DesignGroupID     = designGroupResultCollection.Columns["DesignGroupResultCollection_DesignGroupID"];

    #endregion
    #region Get Pipe Group Results
    PipeGroupList pipeGroupList = reader.SolutionData[solutionID].PipeGroupList;
    #endregion

    #region Combine Results

    designGroupResultCollection.BeginLoadData();
    for (int pipeGroupIdx = 0; pipeGroupIdx < pipeGroupList.Count; ++pipeGroupIdx)
    {
      PipeGroup pipeGroup = pipeGroupList[pipeGroupIdx];

      // Only calculate grouped pipes.
      if (pipeGroup.DesignType == DesignType.pipeReplace)
      {
        PipeAttributesList pipesInGroup = pipeGroupList[pipeGroupIdx].Pipes;

        for (int member = 0; member < pipesInGroup.Count; ++member)
        {
          PipeAttributes pipeInGroup = pipesInGroup[member];

          designGroupResultCollectionRow = designGroupResultCollection.NewRow();

          // Identity Information
          designGroupResultCollectionRow[designGroupResultCollection_DesignGroupID] = pipeGroup.PipeGroupID;
          designGroupResultCollectionRow[designGroupResultCollection_PipeID]        = pipeInGroup.PipeID;

          // Physical Attributes
          designGroupResultCollectionRow[designGroupResultCollection_Material]        = pipeGroup.MaterialName;
          // The same NewRoughness value fills all three roughness columns, and only the
          // Darcy-Weisbach column is scaled by 1/1000. For example, 120 gives 0.12 there.
          designGroupResultCollectionRow[designGroupResultCollection_HazenWilliamsC]  = pipeInGroup.NewRoughness;
          designGroupResultCollectionRow[designGroupResultCollection_DarcyWeisbachE]  = ((float)pipeInGroup.NewRoughness)/1000.0f;
          designGroupResultCollectionRow[designGroupResultCollection_ManningsN]       = pipeInGroup.NewRoughness;
          
          // Economic Attributes
          designGroupResultCollectionRow[designGroupResultCollection_Cost]            = pipeInGroup.Cost;
          designGroupResultCollectionRow[designGroupResultCollection_Length]          = pipeInGroup.Length;

          // Results
          if ( MathLibrary.EqualsWithinPrecision((double)pipeInGroup.NewDiameter,
                                                 0.001, 
                                                 3) == true)
          {
            designGroupResultCollectionRow[designGroupResultCollection_Diameter]        = 0.0;
          }
          else
          {
            designGroupResultCollectionRow[designGroupResultCollection_Diameter]        = pipeInGroup.NewDiameter;
          }
          

          designGroupResultCollection.Rows.Add(designGroupResultCollectionRow);

        }
      }
    }

    designGroupResultCollection.EndLoadData();

    #endregion


    return designGroupResultCollectionFieldListManager;
  }
  #endregion

  #endregion

}
#endregion
}
