/*
 * Stores roles by Guid, finds one role by name (the data tests show case is ignored), and lists
 * all the roles a user belongs to.
 */
using System;
using System.Collections.Generic;
using PSAdmin.Core.Security;

namespace PSAdmin.Core.Interfaces
{
    public interface IUserRoleRepository : IRepository<UserRole, Guid>
    {
        UserRole GetByName(string roleName);
        ICollection<UserRole> GetUserRoles(string username);
    }
}
