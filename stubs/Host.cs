// Stand-in for the Syrofen modelling host (not the real framework): only the members that the engine domain,
// the stand-ins beside it and the example host call. The model is a set of plain System.Data tables read from
// a small model file; the result schema comes from the *Schema.xml files beside the program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Syrofen.Calculations.Support;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Support.Support;

namespace Syrofen.Domain
{
    public interface IDomainDataSet
    {
        int Id { get; }
        string ProjectFileName { get; }
        DataSet Tables { get; }
        DomainDataSetType DomainDataSetType();
        ICollectionFieldListManager CollectionFieldListManager(string collectionName, string ownerFieldName, int ownerID);
    }

    public class DomainDataSet : IDomainDataSet
    {
        private DomainDataSetType m_domainDataSetType;

        /// <summary>
        /// Loads a model file: sections "[TableName]", each a header line of column names and then one row a line;
        /// a column whose values are all numbers holds doubles, any other holds text; "#" starts a comment.
        /// </summary>
        public DomainDataSet(int id, string projectFileName)
        {
            Id = id;
            ProjectFileName = Path.GetFullPath(projectFileName);
            Tables = new DataSet("Model") { Locale = CultureInfo.InvariantCulture };

            List<(string Name, List<string[]> Lines)> sections = new List<(string, List<string[]>)>();
            foreach (string line in File.ReadAllLines(projectFileName))
            {
                string[] words = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 1 && words[0].StartsWith('['))
                {
                    sections.Add((words[0].Trim('[', ']'), new List<string[]>()));
                }
                else if (words.Length > 0)
                {
                    sections[^1].Lines.Add(words);
                }
            }

            foreach ((string name, List<string[]> lines) in sections)
            {
                DataTable table = Tables.Tables.Add(name);
                for (int column = 0; column < lines[0].Length; column++)
                {
                    bool numeric = lines.Skip(1).All(words => double.TryParse(words[column], NumberStyles.Float, CultureInfo.InvariantCulture, out _));
                    table.Columns.Add(lines[0][column], numeric ? typeof(double) : typeof(string));
                }
                foreach (string[] words in lines.Skip(1))
                {
                    table.Rows.Add(words);
                }
            }
        }

        public int Id { get; }
        public string ProjectFileName { get; }
        public DataSet Tables { get; }

        public DomainDataSetType DomainDataSetType()
        {
            return m_domainDataSetType ??= new DomainDataSetType(Directory.GetFiles(AppContext.BaseDirectory, "*Schema.xml"));
        }

        public ICollectionFieldListManager CollectionFieldListManager(string collectionName, string ownerFieldName, int ownerID)
        {
            return new CollectionFieldListManagerBase(Tables.Tables[collectionName], $"{ownerFieldName} = {ownerID}");
        }
    }

    public class DomainDataSetType
    {
        private readonly Dictionary<string, ResultRecordType> m_resultRecordTypes = new Dictionary<string, ResultRecordType>();

        public DomainDataSetType(string[] schemaFileNames)
        {
            foreach (string schemaFileName in schemaFileNames)
            {
                foreach (XElement resultRecordType in XDocument.Load(schemaFileName).Root.Elements("ResultRecordType"))
                {
                    m_resultRecordTypes[(string)resultRecordType.Attribute("Name")] = new ResultRecordType(resultRecordType);
                }
            }
        }

        public ResultRecordType ResultRecordType(string resultRecordTypeName)
        {
            return m_resultRecordTypes[resultRecordTypeName];
        }
    }

    public class ResultRecordType
    {
        private readonly Dictionary<string, IResultFieldType> m_fieldTypes = new Dictionary<string, IResultFieldType>();

        public ResultRecordType(XElement resultRecordType)
        {
            foreach (XElement fieldType in resultRecordType.Elements("FieldType"))
            {
                DataTable collectionTable = new DataTable((string)fieldType.Attribute("Name"));
                foreach (XElement column in fieldType.Elements("Column"))
                {
                    collectionTable.Columns.Add((string)column.Attribute("Name"), Type.GetType((string)column.Attribute("Type"), true));
                }
                m_fieldTypes[collectionTable.TableName] = new ResultFieldType(collectionTable);
            }
        }

        public IResultFieldType FieldType(string fieldTypeName)
        {
            return m_fieldTypes[fieldTypeName];
        }
    }

    public interface INumericalEngine
    {
        HmIDCollection RunIDs { get; }
        IResultDataConnection ResultDataConnection { get; }
        void Run(INumericalEngineInput numericalEngineInput);
        event EventHandler CalculationStarted;
        event EventHandler CalculationFinished;
    }

    public abstract class NumericalEngineBase : INumericalEngine
    {
        private IResultDataConnection m_resultDataConnection;

        protected NumericalEngineBase(IDomainDataSet domainDataSet, string numericalEngineTypeName)
        {
            DomainDataSet = domainDataSet;
            NumericalEngineTypeName = numericalEngineTypeName;
        }

        public IDomainDataSet DomainDataSet { get; }
        public string NumericalEngineTypeName { get; }
        public HmIDCollection RunIDs { get; } = new HmIDCollection();

        public IResultDataConnection ResultDataConnection
        {
            get { return m_resultDataConnection ??= NewResultDataConnection(); }
        }

        public event EventHandler CalculationStarted;
        public event EventHandler CalculationFinished;

        public void Run(INumericalEngineInput numericalEngineInput)
        {
            if (!RunIDs.Contains(numericalEngineInput.RunID))
            {
                RunIDs.Add(numericalEngineInput.RunID);
            }
            CalculationStarted?.Invoke(this, EventArgs.Empty);
            RunCalculation(numericalEngineInput);
            OnCalculationFinished(EventArgs.Empty);
        }

        protected abstract void RunCalculation(INumericalEngineInput numericalEngineInput);

        protected abstract IResultDataConnection NewResultDataConnection();

        protected void OnCalculationFinished(EventArgs e)
        {
            CalculationFinished?.Invoke(this, e);
        }
    }
}

namespace Syrofen.Domain.ModelingObjects
{
    public enum ConnectionType
    {
        Database
    }

    public static class ConnectionPropertyHelper
    {
        public static string GetFileNameWithNoDatabaseExtension(string fileName, ConnectionType connectionType)
        {
            return Path.ChangeExtension(fileName, null);
        }
    }

    public interface IResultDataConnection
    {
        void Open(int connectionID);
        void Close(int connectionID);
        void Deactivate(int connectionID);
        bool HasResults(int connectionID);
        bool IsActive(int connectionID);
        string[] ResultPathAndFileNamesFor(string databasePathAndFileName);
        IResultRecordDataBroker ResultRecordDataBroker(string resultRecordTypeName);
    }

    public abstract class ResultDataConnectionBase : IResultDataConnection
    {
        private readonly INumericalEngine m_numericalEngine;

        protected ResultDataConnectionBase(IDomainDataSet domainDataSet, INumericalEngine numericalEngine)
        {
            DomainDataSet = domainDataSet;
            m_numericalEngine = numericalEngine;
        }

        public IDomainDataSet DomainDataSet { get; }

        public abstract double[] TimeStepsInSeconds(int connectionID);
        public abstract void Open(int connectionID);
        public abstract void Close(int connectionID);
        public abstract void Deactivate(int connectionID);
        public abstract bool HasResults(int connectionID);
        public abstract bool IsActive(int connectionID);
        public abstract string[] ResultPathAndFileNamesFor(string databasePathAndFileName);

        public IResultRecordDataBroker ResultRecordDataBroker(string resultRecordTypeName)
        {
            return NewResultRecordDataBroker(resultRecordTypeName);
        }

        protected abstract IResultRecordDataBroker NewResultRecordDataBroker(string resultRecordTypeName);
        protected abstract IResultRecordDataBroker NewStandardResultRecordDataBroker();

        /// <summary>The runs that this connection's engine has calculated.</summary>
        protected HmIDCollection ResultConnectionIDs()
        {
            return m_numericalEngine.RunIDs;
        }

        protected static string GetProjectFileName(IDomainDataSet domainDataSet)
        {
            return domainDataSet.ProjectFileName;
        }

        protected static ConnectionType GetConnectionType(IDomainDataSet domainDataSet)
        {
            return ConnectionType.Database;
        }

        /// <summary>"project.dataSetID.connectionID.extension" beside the project file, with a trailing "*" as a wild card.</summary>
        protected static string GetFileName(string projectFileName, ConnectionType connectionType, int domainDataSetID, int connectionID, string extension, bool withWildCard)
        {
            string projectPathWithNoExtension = ConnectionPropertyHelper.GetFileNameWithNoDatabaseExtension(projectFileName, connectionType);
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}{4}", projectPathWithNoExtension, domainDataSetID, connectionID, extension, withWildCard ? "*" : "");
        }
    }

    public interface IResultRecordDataBroker
    {
        object GetValue(int id, int connectionID, string fieldTypeName, int timeStep);
    }

    public abstract class ResultRecordDataBrokerBase : IResultRecordDataBroker
    {
        protected ResultRecordDataBrokerBase(IResultDataConnection resultDataConnection, string resultBrokerName)
        {
            ResultDataConnection = resultDataConnection;
        }

        protected IResultDataConnection ResultDataConnection { get; }

        public abstract object GetValue(int id, int connectionID, string fieldTypeName, int timeStep);
        public abstract Array GetValuesOverTime(int id, int connectionID, string fieldTypeName);

        protected ICollectionFieldListManager NewEmptyCollectionFieldListManager(IResultFieldType resultFieldType, int filterID, out DataTable results)
        {
            results = resultFieldType.NewCollectionTable();
            return new CollectionFieldListManagerBase(results, null);
        }
    }

    /// <summary>Element results by element id; this host keeps none for the designer.</summary>
    public abstract class StandardResultRecordDataBrokerBase : IResultRecordDataBroker
    {
        protected StandardResultRecordDataBrokerBase(IResultDataConnection resultDataConnection)
        {
        }

        public virtual IDictionary GetValues(HmIDCollection domainElementTypeIDs, int scenarioID, string fieldTypeName, int timeStep)
        {
            return new Hashtable();
        }

        public object GetValue(int id, int connectionID, string fieldTypeName, int timeStep)
        {
            return GetValues(new HmIDCollection { id }, connectionID, fieldTypeName, timeStep)[id];
        }
    }

    public interface IResultFieldType
    {
        DataTable NewCollectionTable();
    }

    public class ResultFieldType : IResultFieldType
    {
        private readonly DataTable m_collectionTable;

        public ResultFieldType(DataTable collectionTable)
        {
            m_collectionTable = collectionTable;
        }

        public DataTable NewCollectionTable()
        {
            return m_collectionTable.Clone();
        }
    }

    public interface IField
    {
        object GetValue(int index);
    }

    public interface IEditField : IField
    {
        void SetValue(int index, object value);
    }

    public interface ICollectionFieldListManager
    {
        int Count { get; }
        IField Field(string fieldName);
    }

    /// <summary>The rows of a table that a row filter selects (all of them for a null filter), as a collection of fields.</summary>
    public class CollectionFieldListManagerBase : ICollectionFieldListManager
    {
        public const int NullFilterID = -1;

        private readonly DataTable m_table;
        private readonly string m_rowFilter;

        public CollectionFieldListManagerBase(DataTable table, string rowFilter)
        {
            m_table = table;
            m_rowFilter = rowFilter;
        }

        public int Count
        {
            get { return Rows().Length; }
        }

        private DataRow[] Rows()
        {
            return m_table.Select(m_rowFilter);
        }

        public IField Field(string fieldName)
        {
            return new CollectionField(this, m_table.Columns[fieldName]);
        }

        private sealed class CollectionField : IEditField
        {
            private readonly CollectionFieldListManagerBase m_collection;
            private readonly DataColumn m_column;

            public CollectionField(CollectionFieldListManagerBase collection, DataColumn column)
            {
                m_collection = collection;
                m_column = column;
            }

            public object GetValue(int index)
            {
                return m_collection.Rows()[index][m_column];
            }

            public void SetValue(int index, object value)
            {
                m_collection.Rows()[index][m_column] = value;
            }
        }
    }
}

namespace Syrofen.Calculations.Support
{
    public interface INumericalEngineInput
    {
        int RunID { get; }
        int ScenarioID { get; }
    }

    public record NumericalEngineInput(int RunID, int ScenarioID) : INumericalEngineInput;
}

namespace Syrofen.Support.Support
{
    public class HmIDCollection : List<int>
    {
    }
}

namespace Syrofen.Support.Library
{
    public static class ArrayLibrary
    {
        public static T[] Combine<T>(T[] first, T[] second)
        {
            return first.Concat(second).ToArray();
        }
    }

    public static class MathLibrary
    {
        public static bool EqualsWithinPrecision(double value, double other, int decimalPlaces)
        {
            return Math.Abs(value - other) < Math.Pow(10, -decimalPlaces);
        }
    }
}

namespace Syrofen.LicensingFacade
{
    /// <summary>A licence as the host hands it to an engine; this stand-in carries no key and grants nothing.</summary>
    public class License
    {
    }
}
