using System;

namespace PSAdmin.Core.Security
{
    /// <summary>
    /// A user's membership of a role; the user name is kept in lower case by its callers.
    /// </summary>
    public class UserRoleMapping
    {
        protected UserRoleMapping()
        {
        }

        public UserRoleMapping(string username)
        {
            Username = username;
        }

        public virtual Guid Id { get; set; }
        public virtual string Username { get; set; }
    }
}
