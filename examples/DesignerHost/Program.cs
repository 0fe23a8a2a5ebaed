// The start: a short example host. It does the modelling host's part and no more: loads a model file (the sample
// beside it, or the path given first) into the host stand-in's data set, runs the model's first design run and prints
// its results, runs a cost run for the run's scenario, loads the boundary conditions of the run's first design event
// at a time step (the second argument, else 0), and lists the run's result files.
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Syrofen.Calculations.Support;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Water.Darwin.Designer.Engine.Cost;

namespace Syrofen.Water.Darwin.Designer.Engine.Domain.Examples
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                // With no arguments, the model file is "sample.model" in the executable's folder
                // and the time step is 0. A non-numeric second argument makes int.Parse throw, and
                // the catch below reports it.
                Run(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "sample.model"), args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 0);
                return 0;
            }
            catch (Exception exception)
            {
                // Every failure, from argument parsing through to result reading, ends here: only
                // the exception message is printed and the exit code is 1.
                Console.Error.WriteLine("error: " + exception.Message);
                return 1;
            }
        }

        private static void Run(string modelFileName, int timeStep)
        {
            // Everything after this reads the model through this data set's tables, and both
            // engines below share it.
            DomainDataSet dataSet = new DomainDataSet(1, modelFileName);
            // Only the first design run is used. A model with no design runs throws here and exits
            // with code 1.
            DataRow designRun = dataSet.Tables.Tables["DesignRun"].Rows[0];
            int runID = Convert.ToInt32(designRun["ID"]);
            int scenarioID = Convert.ToInt32(designRun["ScenarioID"]);

            // The string passed here selects which engine the wrapper runs: the design engine
            // here, the cost engine at the second construction.
            DesignerNumericalEngine designEngine = new DesignerNumericalEngine(dataSet, nameof(DarwinDesignerEngine));
            designEngine.Run(new NumericalEngineInput(runID, scenarioID));
            IResultDataConnection connection = designEngine.ResultDataConnection;
            // Brokers are read only between Open and Close for this run ID.
            connection.Open(runID);
            // Run-level records are read with 0 in the first argument, where solution records pass
            // a solution ID.
            object solutions = connection.ResultRecordDataBroker("DesignRunResults").GetValue(0, runID, "DesignSolutionsCollection", 0);
            Console.WriteLine("Design run {0}: {1} solutions", runID, connection.ResultRecordDataBroker("DesignRunResults").GetValue(0, runID, "DesignSolutionsCollectionCount", 0));
            foreach (object solution in Values(solutions, "DesignSolutionsCollection_SolutionID"))
            {
                // This unboxing cast needs the field to hold boxed int values, or it throws
                // InvalidCastException.
                int solutionID = (int)solution;
                IResultRecordDataBroker solutionResults = connection.ResultRecordDataBroker("DesignSolutionResults");
                Console.WriteLine("Solution {0}: total cost {1}, total benefit {2}", solutionID,
                    solutionResults.GetValue(solutionID, runID, "DesignSolutionResults_TotalCost", 0), solutionResults.GetValue(solutionID, runID, "DesignSolutionResults_TotalBenefit", 0));
                Print(connection, "DesignEventResults", "DesignEventPressureResultCollection", solutionID, runID, "DesignEventID", "ElementID", "SimulatedPressure", "RequiredMinimumPressure", "RequiredMaximumPressure", "ViolationPressure");
                Print(connection, "DesignEventResults", "DesignEventVelocityResultCollection", solutionID, runID, "DesignEventID", "ElementID", "SimulatedVelocity", "MinimumVelocity", "MaximumVelocity", "VelocityViolation");
                Print(connection, "DesignPipeGroupResults", "DesignGroupResultCollection", solutionID, runID, "DesignGroupID", "PipeID", "Material", "Diameter", "HazenWilliamsC", "Length", "Cost");
                Print(connection, "DesignRehabGroupResults", "RehabGroupResultCollection", solutionID, runID, "RehabGroupID", "PipeID", "DesignRehabActionID", "Cost");
            }
            connection.Close(runID);

            // The second engine runs over the same run and scenario. With UseScenarioDiameters
            // set, the cost is taken at the scenario's diameters, not a designed solution's.
            DesignerNumericalEngine costEngine = new DesignerNumericalEngine(dataSet, nameof(DarwinDesignerCostEngine));
            costEngine.UseScenarioDiameters = true;
            costEngine.Run(new NumericalEngineInput(runID, scenarioID));
            costEngine.ResultDataConnection.Open(runID);
            // The cost run's result is read as solution 1 of the run.
            Console.WriteLine("Cost run of design run {0} at scenario {1}'s diameters: total cost {2}", runID, scenarioID,
                costEngine.ResultDataConnection.ResultRecordDataBroker("DesignSolutionResults").GetValue(1, runID, "DesignSolutionResults_TotalCost", 0));
            costEngine.ResultDataConnection.Close(runID);

            // The first design event row whose DesignRunID matches is taken. If the run has none,
            // indexing [0] throws.
            int designEventID = Convert.ToInt32(dataSet.Tables.Tables["DesignEvent"].Select("DesignRunID = " + runID)[0]["ID"]);
            // The boundary rows filled here are read back from the DesignEventObservedBoundaries
            // table by the loop below.
            designEngine.LoadBoundaryConditionsFromModel(designEventID, timeStep);
            Console.WriteLine("Observed boundaries of design event {0} at time step {1}:", designEventID, timeStep);
            // Only pipe targets of this event are listed, with each pipe's status.
            foreach (DataRow boundary in dataSet.Tables.Tables["DesignEventObservedBoundaries"].Select("DesignBoundaryTargetElementType = 'Pipe' AND DesignEventID = " + designEventID))
            {
                Console.WriteLine("  pipe {0}: {1}", boundary["DesignBoundaryElementID"], boundary["DesignBoundaryPipeStatus"]);
            }

            Console.WriteLine("Result files:");
            // This uses the design engine's connection after its Close call above, and asks it for
            // the file names belonging to the project file.
            foreach (string fileName in connection.ResultPathAndFileNamesFor(dataSet.ProjectFileName))
            {
                Console.WriteLine("  " + fileName);
            }
        }

        /// <summary>
        /// Prints one collection field of a result record. The count line comes first, then one
        /// line per row. Each column is fetched as a whole array by Values, and row i takes element
        /// i of every array. For example, fieldTypeName "RehabGroupResultCollection" with column
        /// "Cost" reads the field "RehabGroupResultCollection_Cost".
        /// </summary>
        private static void Print(IResultDataConnection connection, string resultRecordTypeName, string fieldTypeName, int solutionID, int runID, params string[] columns)
        {
            IResultRecordDataBroker broker = connection.ResultRecordDataBroker(resultRecordTypeName);
            object collection = broker.GetValue(solutionID, runID, fieldTypeName, 0);
            Console.WriteLine("  {0} ({1}):", fieldTypeName, broker.GetValue(solutionID, runID, fieldTypeName + "Count", 0));
            object[][] values = columns.Select(column => Values(collection, fieldTypeName + "_" + column)).ToArray();
            for (int row = 0; row < ((ICollectionFieldListManager)collection).Count; row++)
            {
                // "0.###" rounds numbers to at most three decimals, so 12.34567 prints as 12.346.
                // Strings ignore the format and print unchanged.
                Console.WriteLine("    " + string.Join(", ", columns.Select((column, index) => string.Format(CultureInfo.InvariantCulture, "{0} {1:0.###}", column, values[index][row]))));
            }
        }

        /// <summary>
        /// The collection object must be an ICollectionFieldListManager, or the cast throws. The
        /// returned array has one value per row, read by index from 0 to Count-1, so its indices
        /// line up with Print's row loop.
        /// </summary>
        private static object[] Values(object collection, string fieldName)
        {
            ICollectionFieldListManager collectionFieldListManager = (ICollectionFieldListManager)collection;
            IField field = collectionFieldListManager.Field(fieldName);
            return Enumerable.Range(0, collectionFieldListManager.Count).Select(field.GetValue).ToArray();
        }
    }
}
