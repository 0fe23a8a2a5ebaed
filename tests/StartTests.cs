/*
 * Runs the example console host against the test model and checks its printed design, cost and
 * boundary results, then its error output and exit code when the design run names a missing
 * scenario.
 */
using System;
using System.IO;
using Syrofen.Water.Darwin.Designer.Engine.Domain.Examples;
using Xunit;

namespace Syrofen.Water.Darwin.Designer.Engine.Domain.Tests
{
    public class StartTests : TestModel
    {
        [Fact]
        public void TheExampleHostPrintsTheRunsOrTheirError()
        {
            StringWriter output = new StringWriter(), error = new StringWriter();
            Console.SetOut(output);
            Console.SetError(error);

            Assert.Equal(0, Program.Main(new[] { DataSet.ProjectFileName, "3" }));
            Assert.Contains("Solution 2: total cost 16000, total benefit 350", output.ToString());
            // 16500 is the scenario-diameter cost, 100×80 + 50×50 + 200×30.
            Assert.Contains("total cost 16500", output.ToString());
            Assert.Contains("  pipe 1: Open" + Environment.NewLine + "  pipe 4: Closed", output.ToString());

            // Pointing design run 1 at scenario 5, which the model lacks, makes Main return 1.
            File.WriteAllText(DataSet.ProjectFileName, Model.Replace("ID ScenarioID\n1  1", "ID ScenarioID\n1  5"));
            Assert.Equal(1, Program.Main(new[] { DataSet.ProjectFileName }));
            Assert.Equal("error: The model has no scenario 5.", error.ToString().Trim());
        }
    }
}
