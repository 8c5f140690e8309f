/*
 * Answers the ASP.NET role checks from the role repository: a user's roles are the role names the
 * repository gives for that user, and a role test matches those names without regard to case.
 * Adding users to roles appends one membership mapping per user and saves each role once.
 */
using System;
using System.Linq;
using System.Web.Security;
using PSAdmin.Core.Interfaces;
using PSAdmin.Core.Security;
using StructureMap;

namespace PSAdmin.Web.Infrastructure
{
    /// <summary>
    /// The site's role provider: roles and their users are the UserRole data that the Security
    /// pages manage. User names are kept in lower case. The repository comes from the container
    /// on each call, so it works on the session of the current request.
    /// </summary>
    public class UserRoleProvider : RoleProvider
    {
        private static IUserRoleRepository Repository
        {
            get { return ObjectFactory.GetInstance<IUserRoleRepository>(); }
        }

        public override string ApplicationName { get; set; }

        /// <summary>
        /// A role exists only when a lookup by its name finds a row.
        /// </summary>
        public override bool RoleExists(string roleName)
        {
            return Repository.GetByName(roleName) != null;
        }

        public override void CreateRole(string roleName)
        {
            Repository.Save(new UserRole { Name = roleName });
        }

        public override string[] GetRolesForUser(string username)
        {
            // Distinct drops a name that comes back more than once, so a caller sees each role a
            // single time.
            return Repository.GetUserRoles(username).Select(r => r.Name).Distinct().ToArray();
        }

        public override bool IsUserInRole(string username, string roleName)
        {
            // Case is ignored, so a user with the role "Ops" passes a test for "OPS".
            return GetRolesForUser(username).Contains(roleName, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Every role name must already exist, because each one is looked up before any mapping is
        /// added to it.
        /// </summary>
        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            // The repository is fetched from the container once, and that one instance serves
            // every role in the loop.
            var repository = Repository;
            foreach (string roleName in roleNames)
            {
                var role = repository.GetByName(roleName);
                foreach (string username in usernames)
                {
                    // Nothing checks whether a mapping already exists, so each call adds a new
                    // one. The name is lower-cased to keep the rule that stored user names are
                    // lower case.
                    role.Users.Add(new UserRoleMapping(username.ToLower()));
                }
                // One save per role writes all of that role's new mappings together.
                repository.Save(role);
            }
        }

        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
        {
            throw new NotImplementedException();
        }

        public override string[] FindUsersInRole(string roleName, string usernameToMatch)
        {
            throw new NotImplementedException();
        }

        public override string[] GetAllRoles()
        {
            throw new NotImplementedException();
        }

        public override string[] GetUsersInRole(string roleName)
        {
            throw new NotImplementedException();
        }

        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            throw new NotImplementedException();
        }
    }
}
