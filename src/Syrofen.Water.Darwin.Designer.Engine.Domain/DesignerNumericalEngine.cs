/*
 * Runs one of two external design calculations for a run, chosen by the engine's type name. One is
 * a design optimization that works through input, report and output files. The other is a cost
 * calculation that reads the same run's output file. Each run opens its engine, raises
 * EngineSimulationStarted, executes, raises EngineSimulationFinished, and closes the engine even
 * when opening or executing throws. Progress callbacks and the scenario-diameter flag are set
 * through write-only properties before a run and handed to the engines. Separately, it can
 * calculate hydraulics at one time step and copy each observed pipe's open or closed status into a
 * design event's boundary rows.
 */
using System;
using System.Globalization;

using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Support.Support;
using Syrofen.Calculations.Support;
using Syrofen.Calculations.Pressure.NumericalEngine;
using Syrofen.Calculations.Pressure.Domain;
using Syrofen.Water.Darwin.Designer.Engine;
using LicensingFacade = Syrofen.LicensingFacade;
using Syrofen.Water.Darwin.Designer.Engine.Cost;

namespace Syrofen.Water.Darwin.Designer.Engine.Domain
{
    public class DesignerNumericalEngine : NumericalEngineBase, IDesignerNumericalEngine
    {
        /// <summary>
        /// Starts with no licenses stored and with the scenario-diameter flag off, so a cost run
        /// passes false unless UseScenarioDiameters is set first.
        /// </summary>
        public DesignerNumericalEngine( IDomainDataSet domainDataSet,
                                        string numericalEngineTypeName
                                      ) : base( domainDataSet, numericalEngineTypeName )                                      
        {
            m_designerLicense = null;
            m_waterLicense = null;
            m_useScenarioDiameters = false;
        }

        #region Events

        /// <summary>
        /// The null check lets the engine run with no subscribers; without it, raising an
        /// unsubscribed event would throw a NullReferenceException.
        /// </summary>
        private void OnEngineSimulationStarted()
        {
            if ( null != EngineSimulationStarted )
            {
                EngineSimulationStarted(this, EventArgs.Empty);
            }
        }

        private void OnEngineSimulationFinished()
        {
            if ( null != EngineSimulationFinished )
            {
                EngineSimulationFinished(this, EventArgs.Empty);
            }
        }

        #endregion        

        #region Event Handlers

        /// <summary>
        /// Results are read through a designer-specific connection, which also supplies the run's
        /// input, report and output file names used below.
        /// </summary>
        protected override IResultDataConnection NewResultDataConnection()
        {            
            return new DesignerResultDataConnection( DomainDataSet, this );
        }        

        #endregion
             
        #region Methods

        protected override void RunCalculation(INumericalEngineInput engineInput)
        {
            // The cost path is taken only when the type name equals the text
            // "DarwinDesignerCostEngine"; any other name falls through to the design run. The cost
            // path also passes the scenario id, which the design path ignores.
            if (NumericalEngineTypeName == nameof(DarwinDesignerCostEngine))
            {
                RunDesignerCostRun(engineInput, engineInput.RunID, engineInput.ScenarioID);
            }
            else
            {
                RunDesignerRun(engineInput.RunID);
            }
        }

        private void RunDesignerRun(int designerRunId)
        {
            IDarwinDesignerEngine designerEngine = new DarwinDesignerEngine();
            string inputFileName = DesignerResultDataConnection.InputFileName(DomainDataSet, designerRunId);

            try
            {
                // The null-conditional skips progress setup when no callback was assigned; the
                // same possibly-null reference is still passed to Open and Execute.
                m_progressCallbacks?.InitializeSingleRun(1);
                designerEngine.Open( m_progressCallbacks, DomainDataSet, designerRunId, inputFileName );
            }
            catch (Exception)
            {
                // Open runs outside the later try/finally, so a failed open must close the engine
                // and raise calculation-finished here before the exception goes back to the
                // caller.
                designerEngine.Close();
                OnCalculationFinished(EventArgs.Empty);
                throw;
            }

            // Once the engine is open, the finally block closes it whether execution succeeds or
            // throws.
            try
            {
                RunBasicDesign( designerEngine,
                                inputFileName,
                                DesignerResultDataConnection.ReportFileName(DomainDataSet, designerRunId),
                                DesignerResultDataConnection.OutputFileName(DomainDataSet, designerRunId) );
            }
            finally
            {
                designerEngine.Close();
            }
        }

        /// <summary>
        /// The two events bracket Execute; if Execute throws, the finished event is skipped and
        /// only the caller's finally runs.
        /// </summary>
        private void RunBasicDesign ( IDarwinDesignerEngine designerEngine,
                                      string inputFileName,
                                      string reportFileName,
                                      string outputFileName )
        {
            OnEngineSimulationStarted();

            designerEngine.Execute( m_progressCallbacks,
                                    inputFileName,
                                    reportFileName,
                                    outputFileName);

            OnEngineSimulationFinished();
        }

        /// <summary>
        /// Follows the same open, execute and close sequence as the design run but needs no input
        /// or report file. The cost engine is opened with both the run id and the scenario id.
        /// </summary>
        private void RunDesignerCostRun(INumericalEngineInput engineInput, int designerRunId, int scenarioId)
        {
            IDarwinDesignerCostEngine designerCostEngine = new Syrofen.Water.Darwin.Designer.Engine.Cost.DarwinDesignerCostEngine();

            try
            {
                m_progressCallbacks?.InitializeSingleRun(1);
                designerCostEngine.Open( m_progressCallbacks, DomainDataSet, designerRunId, scenarioId );
            }
            catch (Exception exception)
            {
                designerCostEngine.Close();
                OnCalculationFinished(EventArgs.Empty);
                throw exception;
            }

            try
            {
                // The cost calculation is given the design run's output file name, so it works
                // from that run's results.
                string outputFileName = DesignerResultDataConnection.OutputFileName(DomainDataSet, designerRunId);
                RunBasicCost( designerCostEngine, outputFileName );
            }
            finally
            {
                designerCostEngine.Close();
            }
        }

        private void RunBasicCost( IDarwinDesignerCostEngine designerCostEngine,
                                   string outputFileName )
        {
            OnEngineSimulationStarted();

            designerCostEngine.Execute( outputFileName, m_useScenarioDiameters );

            OnEngineSimulationFinished();
        }
        
        #endregion

        #region Properties
        
        /// <summary>
        /// Sets the progress callback.
        /// </summary>
        /// <value>The progress callback.</value>
        public IDarwinDesignerEngineProgressCallbacks ProgressCallback
        {
            set
            {
                m_progressCallbacks = value;
            }
        }
        
        /// <summary>
        /// Setting this value = true will cause Darwin Designer Cost to use the diameters in the optimal scenario.
        /// </summary>
        public bool UseScenarioDiameters
        {
            set
            {
                m_useScenarioDiameters = value;
            }
        }

        #endregion

        #region Fields
        
        private IDarwinDesignerEngineProgressCallbacks m_progressCallbacks;

        private LicensingFacade.License m_designerLicense;
        private LicensingFacade.License m_waterLicense;

        private bool m_useScenarioDiameters;

        #endregion

        /// <summary>
        /// Finds the pipe's link index by its id, formatted with the invariant culture so the text
        /// form of the id does not depend on the locale. It then reads the status the pressure
        /// engine computed. A status of exactly 0.0 is stored as Closed; any other value, such as
        /// 1.0, is stored as Open.
        /// </summary>
        private void LoadPipeStatus(  IPressureEngine pressureEngine, 
                                        ICollectionFieldListManager observedBoundariesCollection, 
                                        int collectionIndex, 
                                        int pipeId )
        {
            IEditField pipeStatusField = (IEditField)observedBoundariesCollection.Field("DesignBoundaryPipeStatus");
            IPressureEngineLinks pressureEngineLinks = (IPressureEngineLinks)pressureEngine;

            int pipeIndex = pressureEngineLinks.GetLinkIndex(pipeId.ToString(CultureInfo.InvariantCulture));
            double status = pressureEngineLinks.Status(pipeIndex);

            if (status == 0.0)
            {
                pipeStatusField.SetValue(collectionIndex, DesignBoundaryPipeStatus.Closed);
            }
            else
            {
                pipeStatusField.SetValue(collectionIndex, DesignBoundaryPipeStatus.Open);
            }
        }

        public void LoadBoundaryConditionsFromModel(int designEventId, int timeStep)
        {
            // A fresh pressure engine is built on the same data set and solved for only the
            // requested time step, so the statuses read below reflect that single step.
            IPressureEngine pressureEngine = new PressureEngine(DomainDataSet);
            pressureEngine.Calculate(timeStep);

            ICollectionFieldListManager observedBoundariesCollection = DomainDataSet.CollectionFieldListManager("DesignEventObservedBoundaries", "DesignEventID", designEventId);
            IField targetElementTypeField = observedBoundariesCollection.Field("DesignBoundaryTargetElementType");
            IField elementIdField = observedBoundariesCollection.Field("DesignBoundaryElementID");

            // Walks every boundary row of the design event. Only rows whose target type is Pipe
            // are written; rows for other element types keep their stored values.
            for (int collectionIndex = 0; collectionIndex < observedBoundariesCollection.Count; collectionIndex++)
            {
                // The stored value is converted to text and parsed back into the enum. Text that
                // is neither a member name nor a number makes Enum.Parse throw and stops the loop.
                if (Enum.Parse<DesignTargetElementType>(targetElementTypeField.GetValue(collectionIndex).ToString()) == DesignTargetElementType.Pipe)
                {
                    LoadPipeStatus(pressureEngine, observedBoundariesCollection, collectionIndex, Convert.ToInt32(elementIdField.GetValue(collectionIndex), CultureInfo.InvariantCulture));
                }
            }
        }

        public void SetDesignerLicensingInfo(LicensingFacade.License license)
        {
            m_designerLicense = license;
        }

        public void SetWaterLicensingInfo(LicensingFacade.License license)
        {
            m_waterLicense = license;
        }
        
        #region IDesignerNumericalEngine Members
        
        /// <summary>
        /// Raised from both run paths just before the engine's Execute call;
        /// EngineSimulationFinished follows only after Execute returns normally.
        /// </summary>
        public event EventHandler EngineSimulationStarted;

        public event EventHandler EngineSimulationFinished;

        #endregion
    }
}
