// Stand-in for the Darwin Designer output-file reader (not the real reader): one small binary format, written here
// by Write for the optimiser and cost engine stand-ins, and read back here by BinaryOutputFileReader.Open.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Syrofen.Water.Darwin.Designer.ResultReader
{
    public enum DesignType
    {
        pipeReplace,
        pipeRehab
    }

    public class SolutionResultsSummary
    {
        public int SolutionID { get; set; }
        public float Fitness { get; set; }
        public float Cost { get; set; }
        public float Benefit { get; set; }
    }

    public class SolutionResults : SolutionResultsSummary
    {
        public JunctionConstraintsList JunctionConstraintsList { get; } = new JunctionConstraintsList();
        public PipeConstraintsList PipeConstraintsList { get; } = new PipeConstraintsList();
        public PipeGroupList PipeGroupList { get; } = new PipeGroupList();
    }

    public class JunctionConstraints
    {
        public int DemandID { get; set; }
        public JunctionDemandsList JunctionDemandsList { get; } = new JunctionDemandsList();
    }

    public class JunctionDemands
    {
        public int JunctionID { get; set; }
        public float ActualPressure { get; set; }
        public float MinPressure { get; set; }
        public float MaxPressure { get; set; }
    }

    public class PipeConstraints
    {
        public int DemandID { get; set; }
        public PipeDemandsList PipeDemandsList { get; } = new PipeDemandsList();
    }

    public class PipeDemands
    {
        public int PipeID { get; set; }
        public float Velocity { get; set; }
        public float MinVelocity { get; set; }
        public float MaxVelocity { get; set; }
    }

    public class PipeGroup
    {
        public int PipeGroupID { get; set; }
        public DesignType DesignType { get; set; }
        public string MaterialName { get; set; }
        public int RehabOption { get; set; }
        public PipeAttributesList Pipes { get; } = new PipeAttributesList();
    }

    public class PipeAttributes
    {
        public int PipeID { get; set; }
        public float NewDiameter { get; set; }
        public float NewRoughness { get; set; }
        public float Length { get; set; }
        public float Cost { get; set; }
    }

    public class SolutionResultsSummaryList : List<SolutionResultsSummary> { }
    public class JunctionConstraintsList : List<JunctionConstraints> { }
    public class JunctionDemandsList : List<JunctionDemands> { }
    public class PipeConstraintsList : List<PipeConstraints> { }
    public class PipeDemandsList : List<PipeDemands> { }
    public class PipeGroupList : List<PipeGroup> { }
    public class PipeAttributesList : List<PipeAttributes> { }

    public class HeaderData
    {
        public int NumberOfSolutionsExported { get { return SolutionResultsSummaryList.Count; } }
        public int NumberOfPressureConstraints { get; set; }
        public int NumberOfFlowConstraints { get; set; }
        public SolutionResultsSummaryList SolutionResultsSummaryList { get; } = new SolutionResultsSummaryList();
    }

    public class BinaryOutputFileReader
    {
        private readonly string m_fileName;

        public BinaryOutputFileReader(string fileName)
        {
            m_fileName = fileName;
        }

        public HeaderData HeaderData { get; private set; }

        /// <summary>The solutions by solution id.</summary>
        public Dictionary<int, SolutionResults> SolutionData { get; private set; }

        public void Open()
        {
            using BinaryReader reader = new BinaryReader(File.OpenRead(m_fileName));
            HeaderData = new HeaderData { NumberOfPressureConstraints = reader.ReadInt32(), NumberOfFlowConstraints = reader.ReadInt32() };
            SolutionData = new Dictionary<int, SolutionResults>();
            for (int count = reader.ReadInt32(); count > 0; count--)
            {
                SolutionResults solution = new SolutionResults { SolutionID = reader.ReadInt32(), Fitness = reader.ReadSingle(), Cost = reader.ReadSingle(), Benefit = reader.ReadSingle() };
                ReadList(reader, solution.JunctionConstraintsList, () =>
                {
                    JunctionConstraints constraints = new JunctionConstraints { DemandID = reader.ReadInt32() };
                    ReadList(reader, constraints.JunctionDemandsList, () => new JunctionDemands { JunctionID = reader.ReadInt32(), ActualPressure = reader.ReadSingle(), MinPressure = reader.ReadSingle(), MaxPressure = reader.ReadSingle() });
                    return constraints;
                });
                ReadList(reader, solution.PipeConstraintsList, () =>
                {
                    PipeConstraints constraints = new PipeConstraints { DemandID = reader.ReadInt32() };
                    ReadList(reader, constraints.PipeDemandsList, () => new PipeDemands { PipeID = reader.ReadInt32(), Velocity = reader.ReadSingle(), MinVelocity = reader.ReadSingle(), MaxVelocity = reader.ReadSingle() });
                    return constraints;
                });
                ReadList(reader, solution.PipeGroupList, () =>
                {
                    PipeGroup group = new PipeGroup { PipeGroupID = reader.ReadInt32(), DesignType = (DesignType)reader.ReadInt32(), MaterialName = reader.ReadString(), RehabOption = reader.ReadInt32() };
                    ReadList(reader, group.Pipes, () => new PipeAttributes { PipeID = reader.ReadInt32(), NewDiameter = reader.ReadSingle(), NewRoughness = reader.ReadSingle(), Length = reader.ReadSingle(), Cost = reader.ReadSingle() });
                    return group;
                });
                HeaderData.SolutionResultsSummaryList.Add(solution);
                SolutionData[solution.SolutionID] = solution;
            }
        }

        public void Close()
        {
            HeaderData = null;
            SolutionData = null;
        }

        /// <summary>Writes the solutions in the format that Open reads; the constraint counts are those of the first solution.</summary>
        public static void Write(string fileName, IList<SolutionResults> solutions)
        {
            using BinaryWriter writer = new BinaryWriter(File.Create(fileName));
            writer.Write(solutions.Take(1).Sum(solution => solution.JunctionConstraintsList.Sum(constraints => constraints.JunctionDemandsList.Count)));
            writer.Write(solutions.Take(1).Sum(solution => solution.PipeConstraintsList.Sum(constraints => constraints.PipeDemandsList.Count)));
            writer.Write(solutions.Count);
            foreach (SolutionResults solution in solutions)
            {
                writer.Write(solution.SolutionID); writer.Write(solution.Fitness); writer.Write(solution.Cost); writer.Write(solution.Benefit);
                WriteList(writer, solution.JunctionConstraintsList, constraints =>
                {
                    writer.Write(constraints.DemandID);
                    WriteList(writer, constraints.JunctionDemandsList, demand => { writer.Write(demand.JunctionID); writer.Write(demand.ActualPressure); writer.Write(demand.MinPressure); writer.Write(demand.MaxPressure); });
                });
                WriteList(writer, solution.PipeConstraintsList, constraints =>
                {
                    writer.Write(constraints.DemandID);
                    WriteList(writer, constraints.PipeDemandsList, demand => { writer.Write(demand.PipeID); writer.Write(demand.Velocity); writer.Write(demand.MinVelocity); writer.Write(demand.MaxVelocity); });
                });
                WriteList(writer, solution.PipeGroupList, group =>
                {
                    writer.Write(group.PipeGroupID); writer.Write((int)group.DesignType); writer.Write(group.MaterialName); writer.Write(group.RehabOption);
                    WriteList(writer, group.Pipes, pipe => { writer.Write(pipe.PipeID); writer.Write(pipe.NewDiameter); writer.Write(pipe.NewRoughness); writer.Write(pipe.Length); writer.Write(pipe.Cost); });
                });
            }
        }

        private static void ReadList<T>(BinaryReader reader, List<T> list, Func<T> readItem)
        {
            for (int count = reader.ReadInt32(); count > 0; count--)
            {
                list.Add(readItem());
            }
        }

        private static void WriteList<T>(BinaryWriter writer, List<T> list, Action<T> writeItem)
        {
            writer.Write(list.Count);
            list.ForEach(writeItem);
        }
    }
}
