/*
 * Keeps typed values under string keys for the user's session.
 */
namespace PSAdmin.Core.Interfaces
{
    public interface ISessionStore
    {
        void Delete(string key);
        T Get<T>(string key);
        void Store<T>(string key, T value);
    }
}
