/*
 * Designer broker for standard result records that adds nothing to
 * StandardResultRecordDataBrokerBase; its one override passes every call straight to the base.
 */
#region Using Directives

using System.Collections;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Support.Support;

#endregion

namespace Syrofen.Water.Darwin.Designer.Engine.Domain
{
#region DesignerStandardResultRecordDataBroker

public class DesignerStandardResultRecordDataBroker : StandardResultRecordDataBrokerBase
{
  #region Factory Methods

  public DesignerStandardResultRecordDataBroker(IResultDataConnection resultDataConnection)
    : base(resultDataConnection)
  {}

  #endregion

  #region Public Overrides
  /// <summary>
  /// Returns all the available results.  Timestep argument is ignored.
  /// </summary>
  public override IDictionary GetValues(HmIDCollection domainElementTypeIDs, int scenarioID, string fieldTypeName, int timeStep)
  {
    // The time step is forwarded as given rather than dropped here, so how it is used is decided
    // by the base method.
    return base.GetValues(domainElementTypeIDs, scenarioID, fieldTypeName, timeStep);
  }

  #endregion
}
#endregion
}
