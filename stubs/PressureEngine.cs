// Stand-in for the host's pressure (hydraulic) engine (not the real engine): no hydraulic solution. Calculate takes
// each pipe's status at the time step from the model: its latest PipeControl row at or before that step, else its
// own Status (0 closed).
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Syrofen.Calculations.Pressure.NumericalEngine;
using Syrofen.Domain;

namespace Syrofen.Calculations.Pressure.NumericalEngine
{
    public interface IPressureEngine
    {
        void Calculate(int timeStep);
    }

    public interface IPressureEngineLinks
    {
        int GetLinkIndex(string label);
        double Status(int index);
    }
}

namespace Syrofen.Calculations.Pressure.Domain
{
    public class PressureEngine : IPressureEngine, IPressureEngineLinks
    {
        private readonly DataSet m_model;
        private List<string> m_labels;
        private List<double> m_status;

        public PressureEngine(IDomainDataSet domainDataSet)
        {
            m_model = domainDataSet.Tables;
        }

        public void Calculate(int timeStep)
        {
            DataRow[] pipes = m_model.Tables["Pipe"].Select();
            m_labels = pipes.Select(pipe => System.Convert.ToInt32(pipe["ID"]).ToString(CultureInfo.InvariantCulture)).ToList();
            m_status = pipes.Select(pipe =>
            {
                string controls = string.Format(CultureInfo.InvariantCulture, "PipeID = {0} AND TimeStep <= {1}", pipe["ID"], timeStep);
                DataRow control = m_model.Tables["PipeControl"]?.Select(controls, "TimeStep DESC").FirstOrDefault();
                return System.Convert.ToDouble((control ?? pipe)["Status"], CultureInfo.InvariantCulture);
            }).ToList();
        }

        public int GetLinkIndex(string label)
        {
            return m_labels.IndexOf(label);
        }

        public double Status(int index)
        {
            return m_status[index];
        }
    }
}
