/*
 * Runs design run 1 of the shared test model and checks what the host sees: the order of engine
 * events, the progress callbacks, the input, report and output files, the result connection's
 * open, close and deactivate cycle, and the values each result broker returns. The expected
 * numbers follow from the model's three solutions, costing and benefiting 13500/250, 16000/350 and
 * 4000/50. Broker calls take the solution ID first, with 0 for run-level records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Syrofen.Calculations.Support;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Water.Darwin.Designer.Engine;
using Xunit;

namespace Syrofen.Water.Darwin.Designer.Engine.Domain.Tests
{
    public class DesignRunTests : TestModel
    {
        /// <summary>
        /// Records each callback as text in arrival order, so one assertion checks both the calls
        /// and their sequence.
        /// </summary>
        private sealed class ProgressCallbacks : IDarwinDesignerEngineProgressCallbacks
        {
            public List<string> Calls { get; } = new List<string>();
            public void InitializeSingleRun(int numberOfRuns) => Calls.Add($"runs {numberOfRuns}");
            public void UpdateProgress(int solutionsEvaluated, int numberOfSolutions) => Calls.Add($"{solutionsEvaluated} of {numberOfSolutions}");
        }

        [Fact]
        public void DesignRunRaisesItsEventsReachesTheCallbacksAndWritesItsFiles()
        {
            DesignerNumericalEngine engine = new DesignerNumericalEngine(DataSet, nameof(DarwinDesignerEngine));
            List<string> events = new List<string>();
            ProgressCallbacks progressCallbacks = new ProgressCallbacks();
            engine.CalculationStarted += (sender, e) => events.Add("calculation started");
            engine.EngineSimulationStarted += (sender, e) => events.Add("simulation started");
            engine.EngineSimulationFinished += (sender, e) => events.Add("simulation finished");
            engine.CalculationFinished += (sender, e) => events.Add("calculation finished");
            engine.ProgressCallback = progressCallbacks;

            engine.Run(new NumericalEngineInput(1, 1));

            // The calculation events bracket the single simulation's start and finish.
            Assert.Equal(new[] { "calculation started", "simulation started", "simulation finished", "calculation finished" }, events);
            // One run is announced, then one update per evaluated solution out of the three.
            Assert.Equal(new[] { "runs 1", "1 of 3", "2 of 3", "3 of 3" }, progressCallbacks.Calls);
            Assert.True(File.Exists(DesignerResultDataConnection.InputFileName(DataSet, 1)));
            // Solution 1 replaces pipes 1 and 2 at diameter 0.2 (100×50 + 50×50) and rehabilitates
            // pipe 3 at 200×30, costing 13500; benefit is 100×1 + 50×1 + 200×0.5 = 250.
            Assert.StartsWith("Design run 1, solution 1: cost 13500, benefit 250", File.ReadAllText(DesignerResultDataConnection.ReportFileName(DataSet, 1)));
            Assert.True(File.Exists(DesignerResultDataConnection.OutputFileName(DataSet, 1)));
        }

        [Fact]
        public void ResultFilesOpenCloseAndDeactivate()
        {
            // After a run the results exist on disk but are not active until opened.
            IResultDataConnection connection = Run(nameof(DarwinDesignerEngine), 1, 1).ResultDataConnection;
            string outputFileName = DesignerResultDataConnection.OutputFileName(DataSet, 1);
            Assert.True(connection.HasResults(1));
            Assert.False(connection.IsActive(1));
            Assert.Equal(new[] { outputFileName }, connection.ResultPathAndFileNamesFor(DataSet.ProjectFileName));

            connection.Open(1);
            Assert.True(connection.IsActive(1));
            // Opening an already open run throws, and so does asking for a broker name the design
            // results do not provide.
            Assert.Throws<Exception>(() => connection.Open(1));
            Assert.Throws<Exception>(() => connection.ResultRecordDataBroker("CalibOptimizedRunResults"));

            connection.Close(1);
            Assert.False(connection.IsActive(1));
            Assert.True(connection.HasResults(1));
            // Once closed, brokers still answer but return NaN instead of values.
            Assert.Equal(double.NaN, connection.ResultRecordDataBroker("DesignRunResults").GetValue(1, 1, "DesignSolutionsCollectionCount", 0));

            // Deactivating deletes the output file, so the run no longer has results and no result
            // files are listed.
            connection.Deactivate(1);
            Assert.False(File.Exists(outputFileName));
            Assert.False(connection.HasResults(1));
            Assert.Empty(connection.ResultPathAndFileNamesFor(DataSet.ProjectFileName));
        }

        [Fact]
        public void DesignRunResultsListTheSolutions()
        {
            IResultRecordDataBroker broker = OpenDesignResults().ResultRecordDataBroker("DesignRunResults");

            // Run-level values use solution ID 0; the collection lists the three solutions with
            // their totals, and a field it lacks raises IndexOutOfRangeException.
            Assert.Equal(3, broker.GetValue(0, 1, "DesignSolutionsCollectionCount", 0));
            object solutions = broker.GetValue(0, 1, "DesignSolutionsCollection", 0);
            Assert.Equal(new object[] { 1, 2, 3 }, Column(solutions, "DesignSolutionsCollection_SolutionID"));
            Assert.Equal(new object[] { 13500.0, 16000.0, 4000.0 }, Column(solutions, "DesignSolutionsCollection_TotalCost"));
            Assert.Equal(new object[] { 250.0, 350.0, 50.0 }, Column(solutions, "DesignSolutionsCollection_TotalBenefit"));
            Assert.Throws<IndexOutOfRangeException>(() => broker.GetValue(0, 1, "DesignSolutionsCollection_Fitness", 0));
        }

        [Fact]
        public void DesignSolutionResultsGiveTheSolutionsCostAndBenefit()
        {
            IResultRecordDataBroker broker = OpenDesignResults().ResultRecordDataBroker("DesignSolutionResults");

            // Solution 2 uses diameter 0.3 (100×80 + 50×80 = 12000) and rehab action 2 (200×20 =
            // 4000); benefit is 100×2 + 50×2 + 200×0.25 = 350.
            Assert.Equal(16000.0, broker.GetValue(2, 1, "DesignSolutionResults_TotalCost", 0));
            Assert.Equal(350.0, broker.GetValue(2, 1, "DesignSolutionResults_TotalBenefit", 0));
        }

        [Fact]
        public void DesignEventResultsGiveViolationsBelowAndAboveTheLimits()
        {
            IResultRecordDataBroker broker = OpenDesignResults().ResultRecordDataBroker("DesignEventResults");

            // Junction pressures 15, 40 and 90 against limits 20 to 80 give 5 below, none, and 10
            // above.
            Assert.Equal(3, broker.GetValue(1, 1, "DesignEventPressureResultCollectionCount", 0));
            object pressures = broker.GetValue(1, 1, "DesignEventPressureResultCollection", 0);
            Assert.Equal(new object[] { 1, 2, 3 }, Column(pressures, "DesignEventPressureResultCollection_ElementID"));
            Assert.Equal(new object[] { 5.0, 0.0, 10.0 }, Column(pressures, "DesignEventPressureResultCollection_ViolationPressure"));

            // Velocity is flow over the pipe's circular area: pipe 1 at 0.02 through 0.2 runs
            // about 0.64, inside its limits; pipe 2 at 0.01 runs about 0.32, over its 0.3 maximum;
            // pipe 4 at 0.001 through 0.1 runs about 0.13, under its 0.5 minimum.
            Assert.Equal(3, broker.GetValue(1, 1, "DesignEventVelocityResultCollectionCount", 0));
            object velocities = broker.GetValue(1, 1, "DesignEventVelocityResultCollection", 0);
            Assert.Equal(new object[] { 1, 2, 4 }, Column(velocities, "DesignEventVelocityResultCollection_ElementID"));
            object[] violations = Column(velocities, "DesignEventVelocityResultCollection_VelocityViolation");
            Assert.Equal(0.0, violations[0]);
            Assert.Equal(0.01 / (Math.PI * 0.2 * 0.2 / 4) - 0.3, (double)violations[1], 5);
            Assert.Equal(0.5 - 0.001 / (Math.PI * 0.1 * 0.1 / 4), (double)violations[2], 5);
        }

        [Fact]
        public void PipeGroupResultsListReplacementGroupsOnly()
        {
            IResultRecordDataBroker broker = OpenDesignResults().ResultRecordDataBroker("DesignPipeGroupResults");

            // Only pipes 1 and 2 belong to the pipeReplace group; pipe 3 is in the rehab group and
            // is left out.
            Assert.Equal(2, broker.GetValue(1, 1, "DesignGroupResultCollectionCount", 0));
            object groups = broker.GetValue(1, 1, "DesignGroupResultCollection", 0);
            Assert.Equal(new object[] { 1, 2 }, Column(groups, "DesignGroupResultCollection_PipeID"));
            Assert.Equal(new object[] { 0.2, 0.2 }, Column(groups, "DesignGroupResultCollection_Diameter"), new FloatComparer());
            Assert.Equal(new object[] { 5000.0, 2500.0 }, Column(groups, "DesignGroupResultCollection_Cost"));

            // Solution 3 picks the 0.001 option, which has zero cost and benefit, and its pipes
            // report diameter 0.
            object removed = broker.GetValue(3, 1, "DesignGroupResultCollection", 0);
            Assert.Equal(new object[] { 0.0, 0.0 }, Column(removed, "DesignGroupResultCollection_Diameter"));
        }

        [Fact]
        public void RehabGroupResultsListRehabGroupsOnly()
        {
            IResultRecordDataBroker broker = OpenDesignResults().ResultRecordDataBroker("DesignRehabGroupResults");

            // Solution 2's rehab collection holds only pipe 3, with action 2 at 200×20 = 4000.
            Assert.Equal(1, broker.GetValue(2, 1, "RehabGroupResultCollectionCount", 0));
            object groups = broker.GetValue(2, 1, "RehabGroupResultCollection", 0);
            Assert.Equal(new object[] { 3 }, Column(groups, "RehabGroupResultCollection_PipeID"));
            Assert.Equal(new object[] { 2 }, Column(groups, "RehabGroupResultCollection_DesignRehabActionID"));
            Assert.Equal(new object[] { 4000.0 }, Column(groups, "RehabGroupResultCollection_Cost"));
        }

        /// <summary>
        /// Matches boxed doubles within 1e-6; the constant hash code leaves every comparison to
        /// Equals.
        /// </summary>
        private sealed class FloatComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) => Math.Abs((double)x - (double)y) < 1e-6;
            public int GetHashCode(object obj) => 0;
        }
    }
}
