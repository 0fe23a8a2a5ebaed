/*
 * Extends INumericalEngine with designer setup whose progress callback and scenario-diameter flag
 * are write-only, so callers can supply them but cannot read them back, and adds boundary loading
 * per design event and time step, two licenses, and simulation start and finish events.
 */
using System;

using Syrofen.Domain;
using Syrofen.Calculations.Pressure.Domain;
using Syrofen.LicensingFacade;

namespace Syrofen.Water.Darwin.Designer.Engine.Domain
{
    public interface IDesignerNumericalEngine : INumericalEngine
    {
        IDarwinDesignerEngineProgressCallbacks ProgressCallback
        { set; }

        void LoadBoundaryConditionsFromModel(int designEventId, int timeStep);

        bool UseScenarioDiameters
        { set; }

        void SetDesignerLicensingInfo(License license);
        void SetWaterLicensingInfo(License license);

        event EventHandler EngineSimulationStarted;
        event EventHandler EngineSimulationFinished;
    }
}
