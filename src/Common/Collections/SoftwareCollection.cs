using System.Collections.Generic;
using System.Diagnostics;

namespace Evritra.IdeaLife.Common.Collections
{
    /// <summary>
    /// The softwares the client is handling.
    /// </summary>
    public static class SoftwareCollection
    {
        private static readonly List<Process> runningProcessList = new List<Process>();

        /// <summary>
        /// The install processes running now: the client adds each one it starts, and those that
        /// have exited are dropped.
        /// </summary>
        public static List<Process> RunningProcessList
        {
            get
            {
                runningProcessList.RemoveAll(delegate(Process process) { return process.HasExited; });
                return runningProcessList;
            }
        }
    }
}
