/*
 * Gives each test class instance a fresh temporary folder holding a small network model, loads it
 * into a DomainDataSet, and deletes the folder on disposal. Derived tests run engines through Run
 * or OpenDesignResults and read result collections with Column. The model is small enough that the
 * tests' expected values can be traced by hand from its tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Syrofen.Calculations.Support;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Water.Darwin.Designer.Engine;
using Syrofen.Water.Darwin.Designer.Engine.Domain;

namespace Syrofen.Water.Darwin.Designer.Engine.Domain.Tests
{
    /// <summary>A small model in a folder of its own, loaded into the host data set as the host would.</summary>
    public abstract class TestModel : IDisposable
    {
        /// <summary>
        /// Pipe 1 starts closed but PipeControl opens it at step 1, and pipe 4 closes at step 2;
        /// junction pressures sit below, inside and above 20 to 80; group 1 replaces pipes 1 and 2
        /// with three options, the last at near-zero diameter and no cost; group 2 rehabilitates
        /// pipe 3 at one diameter with two actions; scenario 1 widens pipe 1 to 0.3; pipe 4 belongs
        /// to no group.
        /// </summary>
        protected const string Model = @"
[Pipe]
ID Length Diameter Flow  Status
1  100    0.2      0.02  0
2  50     0.2      0.01  1
3  200    0.15     0.005 1
4  80     0.1      0.001 1
[PipeControl]
PipeID TimeStep Status
1      1        1
4      2        0
[Junction]
ID Pressure
1  15
2  40
3  90
[DesignRun]
ID ScenarioID
1  1
[PipeGroup]
ID DesignRunID DesignType  Material
1  1           pipeReplace PVC
2  1           pipeRehab   DuctileIron
[PipeGroupPipe]
PipeGroupID PipeID
1           1
1           2
2           3
[DesignOption]
PipeGroupID Diameter Roughness UnitCost Benefit RehabAction
1           0.2      130       50       1       0
1           0.3      140       80       2       0
1           0.001    0         0        0       0
2           0.15     120       30       0.5     1
2           0.15     110       20       0.25    2
[DesignEvent]
ID DesignRunID
1  1
[DesignEventJunction]
DesignEventID JunctionID MinPressure MaxPressure
1             1          20          80
1             2          20          80
1             3          20          80
[DesignEventPipe]
DesignEventID PipeID MinVelocity MaxVelocity
1             1      0.1         2
1             2      0.1         0.3
1             4      0.5         3
[ScenarioPipe]
ScenarioID PipeID Diameter
1          1      0.3
[DesignEventObservedBoundaries]
DesignEventID DesignBoundaryTargetElementType DesignBoundaryElementID DesignBoundaryPipeStatus
1             Pipe                            1                       Closed
1             Pipe                            4                       Open
1             Tank                            7                       -
";

        /// <summary>
        /// Initialized per instance, and xUnit creates one instance per test, so each test gets its
        /// own folder and model file.
        /// </summary>
        private readonly string m_folder = Directory.CreateTempSubdirectory("designer-tests").FullName;

        protected TestModel()
        {
            File.WriteAllText(Path.Combine(m_folder, "network.model"), Model);
            DataSet = new DomainDataSet(1, Path.Combine(m_folder, "network.model"));
        }

        protected DomainDataSet DataSet { get; }

        public void Dispose()
        {
            // The recursive delete removes the model along with anything the runs wrote into the
            // folder.
            Directory.Delete(m_folder, true);
        }

        protected DesignerNumericalEngine Run(string numericalEngineTypeName, int designerRunId, int scenarioId)
        {
            DesignerNumericalEngine engine = new DesignerNumericalEngine(DataSet, numericalEngineTypeName);
            engine.Run(new NumericalEngineInput(designerRunId, scenarioId));
            return engine;
        }

        /// <summary>Runs the design run and opens its results, as the host reads them.</summary>
        protected IResultDataConnection OpenDesignResults()
        {
            IResultDataConnection connection = Run(nameof(DarwinDesignerEngine), 1, 1).ResultDataConnection;
            connection.Open(1);
            return connection;
        }

        /// <summary>
        /// Casts the boxed collection and reads one field for rows 0 to Count−1 in order; an empty
        /// collection gives an empty array.
        /// </summary>
        protected static object[] Column(object collection, string fieldName)
        {
            ICollectionFieldListManager collectionFieldListManager = (ICollectionFieldListManager)collection;
            IField field = collectionFieldListManager.Field(fieldName);
            return Enumerable.Range(0, collectionFieldListManager.Count).Select(field.GetValue).ToArray();
        }
    }
}
