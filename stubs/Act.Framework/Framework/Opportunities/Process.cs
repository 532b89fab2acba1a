// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Linq;
using Act.Framework.StandIn;

namespace Act.Framework.Opportunities
{
    public enum ProcessStatus
    {
        Active,
        Inactive
    }

    /// <summary>A sales process and its stages.</summary>
    public class Process
    {
        internal Process(ProcessRec p)
        {
            ID = p.Id;
            Name = p.Name ?? "";
            Description = p.Description ?? "";
            Status = p.Active ? ProcessStatus.Active : ProcessStatus.Inactive;
            Stages = p.Stages.OrderBy(s => s.Number).Select(s => new Stage(s, this)).ToArray();
        }

        public Guid ID { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public ProcessStatus Status { get; private set; }
        public Stage[] Stages { get; private set; }

        public override string ToString() { return Name; }
    }

    /// <summary>A stage of a sales process, with its order number and probability (%).</summary>
    public class Stage
    {
        internal Stage(StageRec s, Process process)
        {
            ID = s.Id;
            Name = s.Name ?? "";
            Description = s.Description ?? "";
            Number = s.Number;
            Probability = s.Probability;
            Process = process;
        }

        public Guid ID { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public int Number { get; private set; }
        public int Probability { get; private set; }
        public Process Process { get; private set; }

        public override string ToString() { return Name; }
    }

    public class StageManager
    {
        readonly ActFramework fw;

        internal StageManager(ActFramework fw) { this.fw = fw; }

        public Process[] Processes
        {
            get { return fw.Session.Data.Processes.Select(p => new Process(p)).ToArray(); }
        }

        internal static Stage FindStage(DbFile d, Guid stageId)
        {
            ProcessRec p = d.Processes.FirstOrDefault(x => x.Stages.Any(s => s.Id == stageId));
            return p == null ? null : new Process(p).Stages.First(s => s.ID == stageId);
        }
    }
}
