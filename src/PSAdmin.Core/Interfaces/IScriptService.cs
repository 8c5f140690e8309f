/*
 * Runs a script and hands back the text it produced.
 */
using PSAdmin.Core.Domain;

namespace PSAdmin.Core.Interfaces
{
    public interface IScriptService
    {
        string ExecuteScript(PSScript script);
    }
}
