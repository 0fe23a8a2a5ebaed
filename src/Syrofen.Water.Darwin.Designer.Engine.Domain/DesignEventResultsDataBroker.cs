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
#region DesignEventResultsDataBroker

/// <summary>
/// Exposes the pressure and velocity constraint results of one designer run as collection fields of
/// the "DesignEventResults" record. All values come from the run's binary output file and have no
/// time dimension.
/// </summary>
public class DesignEventResultsDataBroker : DesignerResultRecordDataBrokerBase
{
  #region Factory Methods

  public DesignEventResultsDataBroker(IResultDataConnection resultDataConnection)
    : base(resultDataConnection, "DesignEventResults")
  {
  }

  #endregion

  #region Overriden Methods from Base

  /// <summary>
  /// Returns either a count or a filled collection for the named field, and timeStep is never read.
  /// When no reader is open for the run, NaN is returned for every field name instead of throwing.
  /// A field name not handled here raises IndexOutOfRangeException.
  /// </summary>
  public override object GetValue(int solutionID, int designerRunID, string fieldTypeName, int timeStep)
  {
    // Ignore the timestep entirely.  This result type has no over-time components.

    BinaryOutputFileReader outputFileReader = this.DesignerResultDataConnection.OutputReader(designerRunID);

    if (outputFileReader != null) 
    {
      // String.Equals is ordinal and case-sensitive, so each field name must match the schema name
      // exactly.
      if (fieldTypeName.Equals("DesignEventPressureResultCollectionCount"))
      {
        // This count comes from the file header, not from the rows that the collection method
        // builds for one solution.
        return outputFileReader.HeaderData.NumberOfPressureConstraints;
      }
      else if (fieldTypeName.Equals("DesignEventPressureResultCollection"))
      {
        return GetDesignEventPressureResultCollection(outputFileReader, solutionID);
      }
      if (fieldTypeName.Equals("DesignEventVelocityResultCollectionCount"))
      {
        return outputFileReader.HeaderData.NumberOfFlowConstraints;
      }
      else if (fieldTypeName.Equals("DesignEventVelocityResultCollection"))
      {
        return GetDesignEventVelocityResultCollection(outputFileReader, solutionID);
      }

      throw new IndexOutOfRangeException();
    }
    else
    {
      return double.NaN;
    }
  }

  /// <summary>
  /// Event results have no values over time, so callers must use GetValue.
  /// </summary>
  public override Array GetValuesOverTime(int solutionID, int designerRunID, string fieldTypeName)
  {
    throw new NotSupportedException();
  }
  #endregion

  #region Helpers
  #region DesignEventPressureResultCollection
  /// <summary>
  /// Builds one row for each junction demand under each pressure constraint of the given solution
  /// and returns the field list manager that owns the filled table. solutionID is used directly as
  /// an index into SolutionData.
  /// </summary>
  private object GetDesignEventPressureResultCollection(BinaryOutputFileReader reader, int solutionID)
  {
    #region Result Collection Setup

    // Local Variables
    DataTable designEventPressureResultCollection = null; // DataTable to hold results
    DataRow designEventPressureResultCollectionRow = null; // DataRows matching DataTable columns
    DataColumn designEventPressureResultCollection_ViolationPressure; // Column of results of given name
    DataColumn designEventPressureResultCollection_RequiredMaximumPressure; // Column of results of given name
    DataColumn designEventPressureResultCollection_RequiredMinimumPressure; // Column of results of given name
    DataColumn designEventPressureResultCollection_SimulatedPressure; // Column of results of given name
    DataColumn designEventPressureResultCollection_ElementID; // Column of results of given name
    DataColumn designEventPressureResultCollection_DesignEventID; // Column of results of given name

    // Get the table we need to populate.
    IResultFieldType resultFieldType = (IResultFieldType)DesignerResultDataConnection.DomainDataSet.DomainDataSetType().ResultRecordType("DesignEventResults").FieldType("DesignEventPressureResultCollection");
    // The out parameter receives the empty table owned by the returned manager. The rows added to
    // it below are what the caller sees.
    ICollectionFieldListManager designEventPressureResultCollectionFieldListManager = NewEmptyCollectionFieldListManager(resultFieldType, CollectionFieldListManagerBase.NullFilterID, out designEventPressureResultCollection);

    // The following lines just bind all the correct table columns to local variables.
    // If, in the future, more data is appended to the end of the table but
    // the order of all these columns is unchanged, then it's very easy
    // to preserve old file version and add new and still have the code
    // here and in the ResultFieldType class work your for newer solution files.
    // This works because we use column names and bind them against this ColumnCollection.
    // As long as we always do this, columns added in the future that we don't access
    // here will still not break old projects.

    designEventPressureResultCollection_ViolationPressure = designEventPressureResultCollection.Columns["DesignEventPressureResultCollection_ViolationPressure"];
    designEventPressureResultCollection_RequiredMaximumPressure = designEventPressureResultCollection.Columns["DesignEventPressureResultCollection_RequiredMaximumPressure"];
    designEventPressureResultCollection_RequiredMinimumPressure = designEventPressureResultCollection.Columns["DesignEventPressureResultCollection_RequiredMinimumPressure"];
    designEventPressureResultCollection_SimulatedPressure = designEventPressureResultCollection.Columns["DesignEventPressureResultCollection_SimulatedPressure"];
    designEventPressureResultCollection_ElementID = designEventPressureResultCollection.Columns["DesignEventPressureResultCollection_ElementID"];
    designEventPressureResultCollection_DesignEventID = designEventPressureResultCollection.Columns["DesignEventPressureResultCollection_DesignEventID"];

    #endregion
    #region Get Solutions and Junctions Results
    JunctionConstraintsList pressureConstraintsList = reader.SolutionData[solutionID].JunctionConstraintsList;
    #endregion

    #region Combine Results

    // BeginLoadData suspends notifications, index upkeep and constraint checks while rows are
    // added. EndLoadData turns them back on, so any constraint error shows up there rather than at
    // Rows.Add.
    designEventPressureResultCollection.BeginLoadData();
    for (int pressureConstraintsIdx = 0; pressureConstraintsIdx < pressureConstraintsList.Count; ++pressureConstraintsIdx)
    {
      JunctionConstraints junctionConstrants = pressureConstraintsList[pressureConstraintsIdx];
      // A constraint with an empty demands list adds no rows.
      JunctionDemandsList junctionDemandsList = pressureConstraintsList[pressureConstraintsIdx].JunctionDemandsList;

      for (int junctionDemandsIdx = 0; junctionDemandsIdx < junctionDemandsList.Count; ++junctionDemandsIdx)
      {
        JunctionDemands junctionDemand = junctionDemandsList[junctionDemandsIdx];


        designEventPressureResultCollectionRow = designEventPressureResultCollection.NewRow();
        // Every row under one constraint carries that constraint's DemandID as its design event.
        designEventPressureResultCollectionRow[designEventPressureResultCollection_DesignEventID] = junctionConstrants.DemandID;
        designEventPressureResultCollectionRow[designEventPressureResultCollection_ElementID] = junctionDemand.JunctionID;
        designEventPressureResultCollectionRow[designEventPressureResultCollection_SimulatedPressure] = junctionDemand.ActualPressure;
        designEventPressureResultCollectionRow[designEventPressureResultCollection_RequiredMinimumPressure] = junctionDemand.MinPressure;
        designEventPressureResultCollectionRow[designEventPressureResultCollection_RequiredMaximumPressure] = junctionDemand.MaxPressure;
        // The violation is the distance outside the allowed band and is never negative. For
        // example, with min 40 and max 80, a pressure of 35 gives 5, 90 gives 10 and 60 gives 0.
        double violation = 0.0;
        if (junctionDemand.ActualPressure < junctionDemand.MinPressure)
        {
          violation = junctionDemand.MinPressure - junctionDemand.ActualPressure;
        }
        else if (junctionDemand.ActualPressure > junctionDemand.MaxPressure)
        {
          violation = junctionDemand.ActualPressure - junctionDemand.MaxPressure;
        }
        designEventPressureResultCollectionRow[designEventPressureResultCollection_ViolationPressure] = violation;


        designEventPressureResultCollection.Rows.Add(designEventPressureResultCollectionRow);
      }
    }

    designEventPressureResultCollection.EndLoadData();

    #endregion

    return designEventPressureResultCollectionFieldListManager;
  }
  #endregion
  #region DesignEventVelocityResultCollection
  /// <summary>
  /// Follows the same layout as the pressure collection, for pipe velocity constraints. It adds one
  /// row for each pipe demand under each flow constraint of the solution, and a constraint with no
  /// demands adds none.
  /// </summary>
  private object GetDesignEventVelocityResultCollection(BinaryOutputFileReader reader, int solutionID)
  {
    #region Result Collection Setup

    // Local Variables
    DataTable designEventVelocityResultCollection = null; // DataTable to hold results
    DataRow designEventVelocityResultCollectionRow = null; // DataRows matching DataTable columns
    DataColumn designEventVelocityResultCollection_VelocityViolation; // Column of results of given name
    DataColumn designEventVelocityResultCollection_MaximumVelocity; // Column of results of given name
    DataColumn designEventVelocityResultCollection_MinimumVelocity; // Column of results of given name
    DataColumn designEventVelocityResultCollection_SimulatedVelocity; // Column of results of given name
    DataColumn designEventVelocityResultCollection_ElementID; // Column of results of given name
    DataColumn designEventVelocityResultCollection_DesignEventID; // Column of results of given name

    // Get the table we need to populate.
    IResultFieldType resultFieldType = (IResultFieldType)DesignerResultDataConnection.DomainDataSet.DomainDataSetType().ResultRecordType("DesignEventResults").FieldType("DesignEventVelocityResultCollection");
    ICollectionFieldListManager designEventVelocityResultCollectionFieldListManager = NewEmptyCollectionFieldListManager(resultFieldType, CollectionFieldListManagerBase.NullFilterID, out designEventVelocityResultCollection);

    // The following lines just bind all the correct table columns to local variables.
    // If, in the future, more data is appended to the end of the table but
    // the order of all these columns is unchanged, then it's very easy
    // to preserve old file version and add new and still have the code
    // here and in the ResultFieldType class work your for newer solution files.
    // This works because we use column names and bind them against this ColumnCollection.
    // As long as we always do this, columns added in the future that we don't access
    // here will still not break old projects.

    designEventVelocityResultCollection_VelocityViolation = designEventVelocityResultCollection.Columns["DesignEventVelocityResultCollection_VelocityViolation"];
    designEventVelocityResultCollection_MaximumVelocity = designEventVelocityResultCollection.Columns["DesignEventVelocityResultCollection_MaximumVelocity"];
    designEventVelocityResultCollection_MinimumVelocity = designEventVelocityResultCollection.Columns["DesignEventVelocityResultCollection_MinimumVelocity"];
    designEventVelocityResultCollection_SimulatedVelocity = designEventVelocityResultCollection.Columns["DesignEventVelocityResultCollection_SimulatedVelocity"];
    designEventVelocityResultCollection_ElementID = designEventVelocityResultCollection.Columns["DesignEventVelocityResultCollection_ElementID"];
    designEventVelocityResultCollection_DesignEventID = designEventVelocityResultCollection.Columns["DesignEventVelocityResultCollection_DesignEventID"];

    #endregion
    #region Get Solutions and Pipe Results
    PipeConstraintsList flowConstraintsList = reader.SolutionData[solutionID].PipeConstraintsList;
    #endregion

    #region Combine Results

    designEventVelocityResultCollection.BeginLoadData();
    for (int flowConstraintsIdx = 0; flowConstraintsIdx < flowConstraintsList.Count; ++flowConstraintsIdx)
    {
      PipeConstraints pipeConstrants = flowConstraintsList[flowConstraintsIdx];
      PipeDemandsList pipeDemandsList = flowConstraintsList[flowConstraintsIdx].PipeDemandsList;

      for (int pipeDemandsIdx = 0; pipeDemandsIdx < pipeDemandsList.Count; ++pipeDemandsIdx)
      {
        PipeDemands pipeDemand = pipeDemandsList[pipeDemandsIdx];


        designEventVelocityResultCollectionRow = designEventVelocityResultCollection.NewRow();
        // Every row under one constraint carries that constraint's DemandID as its design event.
        designEventVelocityResultCollectionRow[designEventVelocityResultCollection_DesignEventID] = pipeConstrants.DemandID;
        designEventVelocityResultCollectionRow[designEventVelocityResultCollection_ElementID] = pipeDemand.PipeID;
        designEventVelocityResultCollectionRow[designEventVelocityResultCollection_SimulatedVelocity] = pipeDemand.Velocity;
        designEventVelocityResultCollectionRow[designEventVelocityResultCollection_MinimumVelocity] = pipeDemand.MinVelocity;
        designEventVelocityResultCollectionRow[designEventVelocityResultCollection_MaximumVelocity] = pipeDemand.MaxVelocity;
        // Uses the same band rule as pressure. For example, with min 0.5 and max 3.0, a velocity
        // of 0.2 gives 0.3, 3.5 gives 0.5, and anything in between gives 0.
        double violation = 0.0;
        if (pipeDemand.Velocity < pipeDemand.MinVelocity)
        {
          violation = pipeDemand.MinVelocity - pipeDemand.Velocity;
        }
        else if (pipeDemand.Velocity > pipeDemand.MaxVelocity)
        {
          violation = pipeDemand.Velocity - pipeDemand.MaxVelocity;
        }
        designEventVelocityResultCollectionRow[designEventVelocityResultCollection_VelocityViolation] = violation;


        designEventVelocityResultCollection.Rows.Add(designEventVelocityResultCollectionRow);

      }
    }

    designEventVelocityResultCollection.EndLoadData();

    #endregion


    return designEventVelocityResultCollectionFieldListManager;
  }
  #endregion
  #endregion

}
#endregion
}
