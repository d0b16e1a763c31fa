/*
 * Wraps a gate from the ticket control service as an unchangeable entry for the gate combo box,
 * whose displayed text comes from ToString returning Name. The parameterless constructor builds
 * the "not selected" placeholder with Id and LocalizationId -1 and inactive. The copying
 * constructor takes over the service gate's fields.
 */
using RalvaVik.TicketControlService;

#pragma warning disable 1591

namespace RalvaVik
{
    public class Gate
    {

        private static readonly NLog.Logger m_Log = NLog.LogManager.GetLogger("RalvaVik.Gate");
        private bool m_Active;

        private long m_Id;
        
        private long m_LocalizationId;

        private string m_Name;

        public Gate()
            : this(-1,-1,Properties.Resources.GateNameNoSelect,false)
        {
            m_Log.Trace("Gate()");
        }
        /// <summary>
        /// Only Ids above zero keep the service name: a gate with Id 0 or -1 shows the placeholder
        /// text but keeps its own Id.
        /// </summary>
        public Gate(RalvaVik.TicketControlService.Gate gate ) : this(gate.Id,gate.LocalizationId,gate.Id > 0 ? gate.Name : Properties.Resources.GateNameNoSelect, gate.Active)
        {
            m_Log.Trace("Gate(gate = {0})",gate);
        }
       
        private Gate ( long id, long localizationId, string name, bool active)
        {
            m_Log.Trace("Gate(id = {0}, localizationId = {1}, name = '{2}', active = {3})", id, localizationId, name, active);
            Id = id;
            LocalizationId = localizationId;
            Name = name;
            Active = active;
        }

        public long Id
        {
            get { return m_Id;  }
            private set { m_Id = value; }
        }

        public long LocalizationId
        {
            get { return m_LocalizationId; }
            private set { m_LocalizationId = value; }
        }

        public string Name
        {
            get { return m_Name; }
            private set { m_Name = value; }
        }

        public bool Active
        {
            get { return m_Active; }
            private set { m_Active = value; }
        }

        /// <summary>
        /// The combo box shows this as the item's text.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

    }
}

#pragma warning restore 1591
