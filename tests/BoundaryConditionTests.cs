/*
 * Checks that loading boundary conditions rewrites design event 1's observed pipe statuses and
 * keeps its Tank row.
 */
using Xunit;

namespace Syrofen.Water.Darwin.Designer.Engine.Domain.Tests
{
    public class BoundaryConditionTests : TestModel
    {
        [Fact]
        public void ObservedPipesReadTheirStatusAtTheTimeStep()
        {
            DesignerNumericalEngine engine = new DesignerNumericalEngine(DataSet, nameof(DarwinDesignerEngine));

            engine.LoadBoundaryConditionsFromModel(1, 3);

            object observedBoundaries = DataSet.CollectionFieldListManager("DesignEventObservedBoundaries", "DesignEventID", 1);
            // Pipe 1 starts Closed and pipe 4 Open; their last PipeControl rows by step 3 set 1
            // and 0, so both flip.
            Assert.Equal(new object[] { "Open", "Closed", "-" }, Column(observedBoundaries, "DesignBoundaryPipeStatus"));
        }
    }
}
