/*
 * The kinds of user action an audit entry records; only script runs exist.
 */
namespace PSAdmin.Core.Domain
{
    public enum UserBehaviour
    {
        RunScript
    }
}
