/*
 * Runs the cost engine on design run 1 and checks its total cost under scenario and model
 * diameters, and that an unknown run fails with the expected events.
 */
using System;
using Syrofen.Calculations.Support;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Water.Darwin.Designer.Engine.Cost;
using Xunit;

namespace Syrofen.Water.Darwin.Designer.Engine.Domain.Tests
{
    public class CostRunTests : TestModel
    {
        [Theory]
        [InlineData(true, 100 * 80 + 50 * 50 + 200 * 30)]
        [InlineData(false, 100 * 50 + 50 * 50 + 200 * 30)]
        public void CostRunCostsTheScenarioOrModelDiameters(bool useScenarioDiameters, double expectedCost)
        {
            DesignerNumericalEngine engine = new DesignerNumericalEngine(DataSet, nameof(DarwinDesignerCostEngine));
            engine.UseScenarioDiameters = useScenarioDiameters;
            engine.Run(new NumericalEngineInput(1, 1));

            IResultDataConnection connection = engine.ResultDataConnection;
            connection.Open(1);
            Assert.Equal(expectedCost, connection.ResultRecordDataBroker("DesignSolutionResults").GetValue(1, 1, "DesignSolutionResults_TotalCost", 0));
        }

        [Fact]
        public void CostRunOfAnUnknownRunFailsAndFinishesOnce()
        {
            DesignerNumericalEngine engine = new DesignerNumericalEngine(DataSet, nameof(DarwinDesignerCostEngine));
            int started = 0, finished = 0;
            engine.EngineSimulationStarted += (sender, e) => started++;
            engine.CalculationFinished += (sender, e) => finished++;

            // The model has only design run 1, so run 9 throws before any simulation starts, yet
            // CalculationFinished is still raised once.
            Assert.Throws<ArgumentException>(() => engine.Run(new NumericalEngineInput(9, 1)));
            Assert.Equal(0, started);
            Assert.Equal(1, finished);
        }
    }
}
