/*
 * Groups a chain of connected runs into a branch. It walks from run to run and stops once the next
 * run would bring back a part already collected. The constructor fills Runs, StartingRun and
 * EndingRun. GetParts flattens the runs for the overlap test and for equality, and the
 * BranchConnected methods build fresh branches from the runs beyond either end.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR
{
    public class SystemBranch : System.IEquatable<SystemBranch>
    {
        public SystemRun StartingRun;
        public SystemRun EndingRun;
        public List<SystemRun> Runs = new List<SystemRun>();
        public List<SystemBranch> BranchingBranches = new List<SystemBranch>();

        public SystemBranch(SystemRun SeedRun, bool SearchBothWays = false)
        {
            this.StartingRun = SeedRun;
            this.EndingRun = SeedRun;
            Runs.Add(SeedRun);

            var Run = GetNextRun(SeedRun.RunConnectedToEnd());
            while (Run != null)
            {
                Runs.Add(Run);
                this.EndingRun = Run;
                Run = GetNextRun(Run.RunConnectedToEnd());
            }

            if (SearchBothWays)
            {
                Run = GetNextRun(SeedRun.RunConnectedToStart());
                while (Run != null)
                {
                    Runs.Insert(0, Run);
                    this.StartingRun = Run;
                    Run = GetNextRun(Run.RunConnectedToEnd());
                }
            }
        }

        public SystemRun GetNextRun(SystemRun Run)
        {
            // Returns the candidate itself when it adds no repeated part, otherwise null, which
            // ends the constructor's loops.
            if (IsPartOfBranch(Run)) { return Run; }
            return null;
        }

        /// <summary>
        /// True only for a non-null run none of whose parts are already in the branch. For example,
        /// with branch parts {A, B}, a run of {C} is accepted and a run of {B, C} is refused. The
        /// parts list is rebuilt on every call.
        /// </summary>
        public bool IsPartOfBranch(SystemRun Run)
        {
            if (Run != null)
            {
                var Parts = GetParts();
                if (!Parts.Any(x => Run.Parts.Any(y => y.Equals(x))))
                {
                    return true;
                }
            }
            return false;
        }

        public SystemBranch BranchConnectedToStart()
        {
            if(StartingRun != null && StartingRun.StartingPart != null)
            {
                var Run = StartingRun.RunConnectedToStart();
                if(Run != null)
                {
                    // The neighbouring branch is walked forward only and independently of this
                    // one; BranchingBranches is not filled here.
                    var BranchingBranch = new SystemBranch(Run);
                    return BranchingBranch;
                }
            }

            return null;
        }
        public SystemBranch BranchConnectedToEnd()
        {
            if (EndingRun != null)
            {
                var Run = EndingRun.RunConnectedToEnd();
                if (Run != null)
                {
                    var BranchingBranch = new SystemBranch(Run);
                    return BranchingBranch;
                }
            }
            return null;
        }

        public List<SystemPart> GetParts()
        {
            var Parts = new List<SystemPart>();
            foreach (var Run in Runs)
            {
                // Parts keep run order, and duplicates are kept.
                Parts = Parts.Concat(Run.Parts).ToList();
            }
            return Parts;
        }

        /// <summary>
        /// Re-walks from StartingRun through the connections until a run comes round again, with no
        /// part check, so it can differ from Runs.
        /// </summary>
        public List<SystemRun> GetSequence()
        {
            var Sequence = new List<SystemRun>();

            var Run = StartingRun;
            while(Run != null && !Sequence.Contains(Run))
            {
                Sequence.Add(Run);
                Run = Run.RunConnectedToEnd();
            }

            return Sequence;
        }

        public bool Equals(SystemBranch OtherObject)
        {
            if (OtherObject == null)
                return false;
            
            var Parts = GetParts();
            // Order is ignored and parts compare by element id, so parts {A, B} and {B, A} make
            // equal branches.
            return Parts.All(OtherObject.GetParts().Contains) && Parts.Count == OtherObject.GetParts().Count;
        }
    }
}
