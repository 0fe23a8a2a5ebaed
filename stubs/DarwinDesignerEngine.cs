// Stand-in for the Darwin Designer optimiser (not the real engine): no genetic algorithm and no hydraulic solver.
// Open exports the run's design data from the host data set to the input file. Execute reads that file and evaluates
// one candidate design a k: the k-th option of every pipe group (the last, where a group has fewer). It costs them from
// pipe lengths and the options' unit costs, takes junction pressures and pipe flows as the model gives them, works out
// velocities from the flow and the chosen diameter, and writes a short text report and the binary output file.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Syrofen.Domain;
using Syrofen.Water.Darwin.Designer.ResultReader;

namespace Syrofen.Water.Darwin.Designer.Engine
{
    public interface IDarwinDesignerEngineProgressCallbacks
    {
        void InitializeSingleRun(int numberOfRuns);
        void UpdateProgress(int solutionsEvaluated, int numberOfSolutions);
    }

    public interface IDarwinDesignerEngine
    {
        void Open(IDarwinDesignerEngineProgressCallbacks progressCallbacks, IDomainDataSet domainDataSet, int designerRunId, string inputFileName);
        void Execute(IDarwinDesignerEngineProgressCallbacks progressCallbacks, string inputFileName, string reportFileName, string outputFileName);
        void Close();
    }

    public class DarwinDesignerEngine : IDarwinDesignerEngine
    {
        public void Open(IDarwinDesignerEngineProgressCallbacks progressCallbacks, IDomainDataSet domainDataSet, int designerRunId, string inputFileName)
        {
            DesignModel.Row(domainDataSet.Tables, "DesignRun", designerRunId);
            DataSet input = domainDataSet.Tables.Copy();
            foreach (DataRow otherRun in input.Tables["DesignRun"].Select($"ID <> {designerRunId}"))
            {
                input.Tables["DesignRun"].Rows.Remove(otherRun);
            }
            input.WriteXml(inputFileName, XmlWriteMode.WriteSchema);
        }

        public void Execute(IDarwinDesignerEngineProgressCallbacks progressCallbacks, string inputFileName, string reportFileName, string outputFileName)
        {
            DataSet input = new DataSet();
            input.ReadXml(inputFileName);
            int designerRunId = DesignModel.ID(input.Tables["DesignRun"].Rows[0], "ID");
            int numberOfSolutions = DesignModel.Rows(input, "PipeGroup", "DesignRunID", designerRunId)
                                               .Select(group => DesignModel.Rows(input, "DesignOption", "PipeGroupID", group["ID"]).Length)
                                               .DefaultIfEmpty(1).Max();

            List<SolutionResults> solutions = new List<SolutionResults>();
            for (int k = 0; k < numberOfSolutions; k++)
            {
                SolutionResults solution = DesignModel.Design(input, designerRunId, k + 1, (pipe, options) => options[Math.Min(k, options.Length - 1)]);
                DesignModel.Constrain(input, designerRunId, solution);
                solutions.Add(solution);
                progressCallbacks?.UpdateProgress(k + 1, numberOfSolutions);
            }

            BinaryOutputFileReader.Write(outputFileName, solutions);
            File.WriteAllLines(reportFileName, solutions.Select(solution => string.Format(CultureInfo.InvariantCulture,
                "Design run {0}, solution {1}: cost {2}, benefit {3}", designerRunId, solution.SolutionID, solution.Cost, solution.Benefit)));
        }

        public void Close()
        {
        }
    }

    /// <summary>The design data of a run as the model tables hold it, shared by the optimiser and cost engine stand-ins.</summary>
    internal static class DesignModel
    {
        internal static int ID(DataRow row, string column)
        {
            return Convert.ToInt32(row[column], CultureInfo.InvariantCulture);
        }

        internal static float Value(DataRow row, string column)
        {
            return Convert.ToSingle(row[column], CultureInfo.InvariantCulture);
        }

        internal static DataRow Row(DataSet model, string tableName, int id)
        {
            return Rows(model, tableName, "ID", id).FirstOrDefault()
                ?? throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The model has no {0} {1}.", tableName, id));
        }

        internal static DataRow[] Rows(DataSet model, string tableName, string ownerColumn, object ownerID)
        {
            return model.Tables[tableName].Select(string.Format(CultureInfo.InvariantCulture, "{0} = {1}", ownerColumn, ownerID));
        }

        /// <summary>Costs the run's pipe groups with the option that chooseOption picks for each pipe from its group's options.</summary>
        internal static SolutionResults Design(DataSet model, int designerRunId, int solutionID, Func<DataRow, DataRow[], DataRow> chooseOption)
        {
            SolutionResults solution = new SolutionResults { SolutionID = solutionID };
            foreach (DataRow groupRow in Rows(model, "PipeGroup", "DesignRunID", designerRunId))
            {
                DataRow[] options = Rows(model, "DesignOption", "PipeGroupID", groupRow["ID"]);
                PipeGroup group = new PipeGroup { PipeGroupID = ID(groupRow, "ID"), DesignType = Enum.Parse<DesignType>((string)groupRow["DesignType"]), MaterialName = (string)groupRow["Material"] };
                foreach (DataRow member in Rows(model, "PipeGroupPipe", "PipeGroupID", groupRow["ID"]))
                {
                    DataRow pipe = Row(model, "Pipe", ID(member, "PipeID"));
                    DataRow option = chooseOption(pipe, options);
                    group.RehabOption = ID(option, "RehabAction");
                    group.Pipes.Add(new PipeAttributes
                    {
                        PipeID = ID(pipe, "ID"),
                        NewDiameter = Value(group.DesignType == DesignType.pipeReplace ? option : pipe, "Diameter"),
                        NewRoughness = Value(option, "Roughness"),
                        Length = Value(pipe, "Length"),
                        Cost = Value(pipe, "Length") * Value(option, "UnitCost")
                    });
                    solution.Cost += group.Pipes[^1].Cost;
                    solution.Benefit += Value(pipe, "Length") * Value(option, "Benefit");
                }
                solution.PipeGroupList.Add(group);
            }
            solution.Fitness = solution.Cost;
            return solution;
        }

        /// <summary>Adds the pressure and velocity constraints of the run's design events, at the solution's diameters.</summary>
        internal static void Constrain(DataSet model, int designerRunId, SolutionResults solution)
        {
            Dictionary<int, float> diameters = new Dictionary<int, float>();
            foreach (PipeAttributes pipe in solution.PipeGroupList.SelectMany(group => group.Pipes))
            {
                diameters[pipe.PipeID] = pipe.NewDiameter;
            }

            foreach (DataRow designEvent in Rows(model, "DesignEvent", "DesignRunID", designerRunId))
            {
                JunctionConstraints junctions = new JunctionConstraints { DemandID = ID(designEvent, "ID") };
                foreach (DataRow row in Rows(model, "DesignEventJunction", "DesignEventID", designEvent["ID"]))
                {
                    float pressure = Value(Row(model, "Junction", ID(row, "JunctionID")), "Pressure");
                    junctions.JunctionDemandsList.Add(new JunctionDemands { JunctionID = ID(row, "JunctionID"), ActualPressure = pressure, MinPressure = Value(row, "MinPressure"), MaxPressure = Value(row, "MaxPressure") });
                }
                solution.JunctionConstraintsList.Add(junctions);

                PipeConstraints pipes = new PipeConstraints { DemandID = ID(designEvent, "ID") };
                foreach (DataRow row in Rows(model, "DesignEventPipe", "DesignEventID", designEvent["ID"]))
                {
                    DataRow pipe = Row(model, "Pipe", ID(row, "PipeID"));
                    float diameter = diameters.TryGetValue(ID(pipe, "ID"), out float newDiameter) ? newDiameter : Value(pipe, "Diameter");
                    float velocity = (float)(Value(pipe, "Flow") / (Math.PI * diameter * diameter / 4));
                    pipes.PipeDemandsList.Add(new PipeDemands { PipeID = ID(pipe, "ID"), Velocity = velocity, MinVelocity = Value(row, "MinVelocity"), MaxVelocity = Value(row, "MaxVelocity") });
                }
                solution.PipeConstraintsList.Add(pipes);
            }
        }
    }
}
