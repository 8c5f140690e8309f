/*
 * Scripts stored by integer id, plus one page of the scripts that a given user's roles may run.
 */
using PSAdmin.Core.Domain;

namespace PSAdmin.Core.Interfaces
{
    public interface IPSScriptRepository : IRepository<PSScript, int>
    {
        PagedList<PSScript> GetScriptsForUser(string username, int pageIndex, int pageSize);
    }
}
