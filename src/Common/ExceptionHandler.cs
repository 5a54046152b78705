using System;
using System.Diagnostics;

namespace Evritra.IdeaLife.Common
{
    /// <summary>
    /// Handles the failures of the business layer.
    /// </summary>
    public static class ExceptionHandler
    {
        /// <summary>
        /// Writes the failure to the trace log.
        /// </summary>
        public static void HandleException(string source, Exception ex, string policy)
        {
            Trace.TraceError("{0} ({1}): {2}", source, policy, ex);
        }
    }
}
