using System.Collections.Generic;
using System.Linq;
using PSAdmin.Core.Domain;

namespace PSAdmin.Core.Utils
{
    public static class ScriptVariableExtensions
    {
        /// <summary>
        /// The variables as "Name=Value" pairs for the audit log, e.g. "Path=C:\; Count=3".
        /// </summary>
        public static string ToAuditString(this IEnumerable<PSScriptVariable> variables)
        {
            return string.Join("; ", variables.Select(v => v.Name + "=" + v.Value));
        }
    }
}
