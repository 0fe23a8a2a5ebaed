/*
 * Shared base for designer result brokers: passes the connection and broker name to the generic
 * broker, re-exposes that connection as a DesignerResultDataConnection, and builds empty
 * unfiltered collection results.
 */
#region Using Directives

using System.Data;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Water.Darwin.Designer.ResultReader;

#endregion

namespace Syrofen.Water.Darwin.Designer.Engine.Domain
{
#region DesignerResultRecordDataBrokerBase

public abstract class DesignerResultRecordDataBrokerBase : ResultRecordDataBrokerBase
{
  #region Factory Methods
  public DesignerResultRecordDataBrokerBase(IResultDataConnection resultDataConnection, string resultBrokerName)
    : base(resultDataConnection, resultBrokerName)
  {
  }
  #endregion

  protected DesignerResultDataConnection DesignerResultDataConnection
  {
    // Direct cast: any other connection type throws InvalidCastException here instead of giving
    // null.
    get { return (DesignerResultDataConnection)ResultDataConnection; }
  }

	protected ICollectionFieldListManager NewEmptyCollection(IResultFieldType resultFieldType)
	{
		// Callers that must fill rows, as GetDesignSolutionsCollection does, call
		// NewEmptyCollectionFieldListManager directly to keep the table.
		DataTable results;   // Unused but necessary.
		return NewEmptyCollectionFieldListManager(resultFieldType, 
																							CollectionFieldListManagerBase.NullFilterID, out results);
	}


}
#endregion
}
