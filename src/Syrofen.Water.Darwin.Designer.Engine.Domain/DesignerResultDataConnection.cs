/*
 * Connects designer runs to their binary output files on disk, keeping one open reader per run ID
 * in a lazily created hashtable that the result brokers reach through OutputReader. Open must come
 * before any broker query: it builds the run's output file name and, only if that file exists,
 * opens a reader and stores it. Close closes and removes that reader, and Deactivate also deletes
 * the file. NewResultRecordDataBroker maps each result record type name to the broker that reads
 * it, and none of these results has time steps.
 */
#region Using Directives

using System;
using System.Collections;
using System.IO;
using Syrofen.Support.Library;
using Syrofen.Support.Support;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Water.Darwin.Designer.ResultReader;

#endregion

namespace Syrofen.Water.Darwin.Designer.Engine.Domain
{
#region DesignerResultDataConnection

public sealed class DesignerResultDataConnection : ResultDataConnectionBase
{
  /// <summary>
  /// Maps a designer run ID to its open BinaryOutputFileReader; it is null until first needed, and
  /// a run has no entry when its output file was absent or has been closed.
  /// </summary>
  IDictionary m_readers;
  #region FactoryMethods

  public DesignerResultDataConnection(IDomainDataSet domainDataSet, INumericalEngine numericalEngine) 
      : base(domainDataSet, numericalEngine)
  {
  }

  #endregion


  #region Overriden Methods from Base

  public sealed override double[] TimeStepsInSeconds(int designerRunID)
  {
    // Empty because designer results have no time series; the brokers ignore the time step and do
    // not support values over time.
    return new double[0];
  }

  public sealed override void Close(int designerRunID)
  {
    // OutputReader also creates the hashtable if it is missing, so the lookup below never reads a
    // null m_readers.
    if (OutputReader(designerRunID) != null)
    {
      BinaryOutputFileReader reader = (BinaryOutputFileReader)m_readers[designerRunID];
      if (reader != null)
      {
        reader.Close();
        m_readers.Remove(designerRunID);
      }
    }
  }

  public sealed override void Open(int designerRunID)
  {
    if (IsActive(designerRunID))
    {
      throw new Exception("This connection is already active! Use IsActive to check before calling Open.");
    }

    string outputFileName = OutputFileName(DomainDataSet, designerRunID);
    // When the file is missing nothing is stored, so IsActive stays false and broker queries
    // return NaN.
    if (File.Exists(outputFileName))
    {
      BinaryOutputFileReader reader = new BinaryOutputFileReader(outputFileName);
      reader.Open();
		
      if (m_readers == null) 
      {
        m_readers = new Hashtable();
      }

      m_readers[designerRunID] = reader;
    }
  }

  public sealed override void Deactivate(int designerRunID)
  {
    // Any exception from closing or deleting is caught and discarded, so deactivation never throws
    // to its caller.
    try
    {
      Close(designerRunID);

      string outputFileName = OutputFileName(DomainDataSet, designerRunID);
      if (File.Exists(outputFileName))
      {
        File.Delete(outputFileName);
      }
    }
    catch (Exception)
    {
    }
  }

  public sealed override bool HasResults(int designerRunID)
  {
    // True when a reader is open for the run or when its output file exists on disk, even if it
    // was never opened.
    return (m_readers != null && m_readers.Contains(designerRunID)) || File.Exists(OutputFileName(DomainDataSet, designerRunID));
  }

  public sealed override bool IsActive(int designerRunID)
  {
    return (OutputReader(designerRunID) != null);
  }

  public sealed override string[] ResultPathAndFileNamesFor(string databasePathAndFileName)
  {
    string[] resultPathAndFileNames = new string[] { };
    HmIDCollection connIDs = ResultConnectionIDs();
    for (int i = 0; i < connIDs.Count; i++)
    {
      int connID = connIDs[i];
      // The resulting name serves as the search pattern for Directory.GetFiles in its own
      // directory, and the matches for every connection ID are appended into one array.
      string filePathAndFileName = GetFileName(databasePathAndFileName, GetConnectionType(DomainDataSet), DomainDataSet.Id, connID, "xpt", true);
      string[] matchingFiles = Directory.GetFiles(Path.GetDirectoryName(filePathAndFileName), Path.GetFileName(filePathAndFileName));
      resultPathAndFileNames = ArrayLibrary.Combine(resultPathAndFileNames, matchingFiles);
    }
				
    return resultPathAndFileNames;
  }

  #endregion

  internal BinaryOutputFileReader OutputReader(int designerRunID)
  {
    if (m_readers == null)
    {
      m_readers = new Hashtable();
    }
    return (BinaryOutputFileReader)m_readers[designerRunID];
  }

  public static string InputFileName(IDomainDataSet domainDataSet, int designerRunID) 
  {
    return GetFileName(GetProjectFileName(domainDataSet), GetConnectionType(domainDataSet), domainDataSet.Id, designerRunID, "des", false);	
  }

  public static string ReportFileName(IDomainDataSet domainDataSet, int designerRunID) 
  {
    return GetFileName(GetProjectFileName(domainDataSet), GetConnectionType(domainDataSet), domainDataSet.Id, designerRunID, "rpc", false);	
  }

  static string OutputFileName(IDomainDataSet domainDataSet, int designerRunID, bool withWildCard) 
  {
    return GetFileName(GetProjectFileName(domainDataSet), GetConnectionType(domainDataSet), domainDataSet.Id, designerRunID, "xpt", withWildCard);	
  }

  public static string OutputFileName(IDomainDataSet domainDataSet, int designerRunID) 
  {
    return GetFileName(GetProjectFileName(domainDataSet), GetConnectionType(domainDataSet), domainDataSet.Id, designerRunID, "xpt", false);	
  }

  #region Protected Overridden Methods

  protected sealed override IResultRecordDataBroker NewResultRecordDataBroker(string resultRecordTypeName)
  {
    // Each name here matches the record type name its broker passes to the base constructor; an
    // unrecognized name throws.
    if (resultRecordTypeName.Equals("DesignRunResults"))
    {
      return new DesignRunResultsDataBroker(this);
    }
    if (resultRecordTypeName.Equals("DesignSolutionResults"))
    {
      return new DesignSolutionResultsDataBroker(this);
    }
    if (resultRecordTypeName.Equals("DesignPipeGroupResults"))
    {
      return new DesignPipeGroupResultsDataBroker(this);
    }
    if (resultRecordTypeName.Equals("DesignEventResults"))
    {
      return new DesignEventResultsDataBroker(this);
    }
    if (resultRecordTypeName.Equals("DesignRehabGroupResults"))
    {
      return new DesignRehabGroupResultsDataBroker(this);
    }

    throw new Exception("DesignerResultDataConnection: Unknown ResultRecordDataBroker");
  }

  protected sealed override IResultRecordDataBroker NewStandardResultRecordDataBroker()
  {
    return new DesignerStandardResultRecordDataBroker(this);
  }

  #endregion

  static string GetDatabasePathWithNoExtension(string databasePathAndFileName, ConnectionType connType)
  {
    if (connType == ConnectionType.Database)
    {
      return ConnectionPropertyHelper.GetFileNameWithNoDatabaseExtension(databasePathAndFileName, ConnectionType.Database);
    }
    else
    {
      return databasePathAndFileName;
    }
  }
}
	#endregion
}
