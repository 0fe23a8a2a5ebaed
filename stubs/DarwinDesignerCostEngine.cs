// Stand-in for the Darwin Designer cost engine (not the real engine): Open reads a designer run's pipe groups and a
// scenario's pipe diameters from the host data set; Execute costs every grouped pipe at the option of its diameter
// (the scenario's, or else the model's own) and writes the run's output file as one solution with its pipe groups.
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Syrofen.Domain;
using Syrofen.Support.Library;
using Syrofen.Water.Darwin.Designer.ResultReader;

namespace Syrofen.Water.Darwin.Designer.Engine.Cost
{
    public interface IDarwinDesignerCostEngine
    {
        void Open(IDarwinDesignerEngineProgressCallbacks progressCallbacks, IDomainDataSet domainDataSet, int designerRunId, int scenarioId);
        void Execute(string outputFileName, bool useScenarioDiameters);
        void Close();
    }

    public class DarwinDesignerCostEngine : IDarwinDesignerCostEngine
    {
        private DataSet m_model;
        private int m_designerRunId;
        private Dictionary<int, float> m_scenarioDiameters;

        public void Open(IDarwinDesignerEngineProgressCallbacks progressCallbacks, IDomainDataSet domainDataSet, int designerRunId, int scenarioId)
        {
            DesignModel.Row(domainDataSet.Tables, "DesignRun", designerRunId);
            DataRow[] scenarioPipes = DesignModel.Rows(domainDataSet.Tables, "ScenarioPipe", "ScenarioID", scenarioId);
            if (scenarioPipes.Length == 0)
            {
                throw new System.ArgumentException(string.Format(CultureInfo.InvariantCulture, "The model has no scenario {0}.", scenarioId));
            }
            m_model = domainDataSet.Tables;
            m_designerRunId = designerRunId;
            m_scenarioDiameters = scenarioPipes.ToDictionary(row => DesignModel.ID(row, "PipeID"), row => DesignModel.Value(row, "Diameter"));
        }

        public void Execute(string outputFileName, bool useScenarioDiameters)
        {
            SolutionResults solution = DesignModel.Design(m_model, m_designerRunId, 1, (pipe, options) =>
            {
                float diameter = useScenarioDiameters && m_scenarioDiameters.TryGetValue(DesignModel.ID(pipe, "ID"), out float scenarioDiameter)
                    ? scenarioDiameter : DesignModel.Value(pipe, "Diameter");
                return options.FirstOrDefault(option => MathLibrary.EqualsWithinPrecision(DesignModel.Value(option, "Diameter"), diameter, 3))
                    ?? throw new System.ArgumentException(string.Format(CultureInfo.InvariantCulture, "No option of pipe {0}'s group has its diameter {1}.", DesignModel.ID(pipe, "ID"), diameter));
            });
            BinaryOutputFileReader.Write(outputFileName, new[] { solution });
        }

        public void Close()
        {
            m_model = null;
            m_scenarioDiameters = null;
        }
    }
}
