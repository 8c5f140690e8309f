/*
 * Stores and reads the audit log entries, keyed by Guid.
 */
using System;
using PSAdmin.Core.Domain;

namespace PSAdmin.Core.Interfaces
{
    public interface IUserEventRepository : IRepository<UserEvent, Guid>
    {
    }
}
