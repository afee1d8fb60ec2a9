using System.Collections.Generic;

namespace WELVANOR
{
    /// <summary>
    /// Collects a seed branch and every branch reachable by walking its end and start links, plus
    /// each one's direct branching branches; the seed is added once, in the first loop.
    /// </summary>
    public class SystemTree
    {
        public List<SystemBranch> Branches = new();

        public SystemTree(SystemBranch SeedBranch)
        {
            // ADD BRANCHES TOWARD END
            SystemBranch branch = SeedBranch;
            // Ends when BranchConnectedToEnd returns null or a branch already held, as a chain that
            // links back on itself gives.
            while (branch != null && !Branches.Contains(branch))
            {
                Branches.Add(branch);
                // Only one level of branching branches is added, not their own sub-branches.
                foreach (SystemBranch subbranch in branch.BranchingBranches)
                {
                    Branches.Add(subbranch);
                }
                // GET NEXT
                branch = branch.BranchConnectedToEnd();
            }

            // ADD BRANCHES TOWARD START
            branch = SeedBranch.BranchConnectedToStart();
            while (branch != null && !Branches.Contains(branch))
            {
                Branches.Add(branch);
                foreach (SystemBranch subbranch in branch.BranchingBranches)
                {
                    Branches.Add(subbranch);
                }
                // GET PREVIOUS
                branch = branch.BranchConnectedToStart();
            }
        }

        public SystemBranch GetNextBranch(SystemBranch SeedBranch)
        {
            SystemBranch branch = SeedBranch.BranchConnectedToEnd();
            return branch;
        }

        public SystemBranch GetPreviousBranch(SystemBranch SeedBranch)
        {
            SystemBranch branch = SeedBranch.BranchConnectedToStart();
            return branch;
        }
    }
}
