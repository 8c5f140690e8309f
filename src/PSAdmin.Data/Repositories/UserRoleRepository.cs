/*
 * Stores, removes and looks up user roles through one injected NHibernate session, with each write
 * in its own committed transaction. Deleting a role also clears its script links first. Lookups go
 * by id, by case-insensitive name, by page, or by a user the role is assigned to.
 */
using PSAdmin.Core.Interfaces;
using PSAdmin.Core.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;
using PSAdmin.Core;

namespace PSAdmin.Data.Repositories
{
    public class UserRoleRepository : IUserRoleRepository
    {
        private ISession _session;

        public UserRoleRepository(ISession session)
        {
            _session = session;
        }
        
        public Guid Save(UserRole entity)
        {
            using (ITransaction transaction = _session.BeginTransaction())
            {
                _session.SaveOrUpdate(entity);
                transaction.Commit();
            }
            return entity.Id;
        }

        public void Delete(UserRole entity)
        {
            // The link rows are removed by raw SQL before the role itself, inside the same
            // transaction, so both changes commit together.
            using (var transaction = _session.BeginTransaction())
            {
                // Scripts that hold the role no longer do
                _session.CreateSQLQuery("delete from PSScriptRole where RoleId = :roleId").SetGuid("roleId", entity.Id).ExecuteUpdate();
                _session.Delete(entity);
                transaction.Commit();
            }
        }

        public UserRole GetById(Guid id)
        {
            // Get returns null when no role has this id.
            return _session.Get<UserRole>(id);
        }

        public UserRole GetByName(string roleName)
        {
            // Both sides are lowercased, so the name match ignores case; FirstOrDefault gives null
            // when nothing matches.
            return _session.Query<UserRole>().FirstOrDefault(x => x.Name.ToLower() == roleName.ToLower());
        }

        public ICollection<UserRole> GetAll()
        {
            return _session.CreateCriteria<UserRole>().List<UserRole>();
        }

        public PagedList<UserRole> GetPaged(int pageIndex, int pageSize)
        {
            // personalize for slow connection (each round trip to DB is a perf hit)
            var totalCount = _session.CreateCriteria<UserRole>().SetProjection(Projections.RowCount()).FutureValue<Int32>();
            // Enumerating the page with ToList runs both futures, so totalCount.Value needs no
            // extra trip; pageIndex starts at 1.
            var roles = _session.CreateCriteria<UserRole>().SetFirstResult((pageIndex - 1) * pageSize)
                                                    .SetMaxResults(pageSize).Future<UserRole>().ToList();

            return new PagedList<UserRole>(roles, pageIndex, pageSize, totalCount.Value);

        }

        public ICollection<UserRole> GetUserRoles(string username)
        {
            // Joins roles to their Users and keeps those with this name, lowercasing only the
            // argument.
            return _session.CreateCriteria<UserRole>()
                        .CreateCriteria("Users")
                        .Add(Restrictions.Eq("Username", username.ToLower()))
                        .List<UserRole>();
        }

    }
}
