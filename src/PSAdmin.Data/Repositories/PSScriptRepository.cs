/*
 * Reads and writes PSScript entities through one injected NHibernate session, with each write in
 * its own committed transaction. Single and full reads load a script's Variables eagerly. Paged
 * reads batch the count and page queries as futures. The per-user read keeps only scripts linked
 * to a role the user belongs to.
 */
using PSAdmin.Core.Domain;
using PSAdmin.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;
using NHibernate.Transform;
using PSAdmin.Core;
using PSAdmin.Core.Security;

namespace PSAdmin.Data.Repositories
{
    public class PSScriptRepository : IPSScriptRepository
    {
        /// <summary>
        /// Shared by every method; the repository only stores it and never opens or closes it.
        /// </summary>
        private ISession _session;

        public PSScriptRepository(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// SaveOrUpdate inserts or updates depending on the entity's state; Id is read after
        /// commit, so a newly generated key is returned.
        /// </summary>
        public int Save(PSScript entity)
        {
            using (ITransaction transaction = _session.BeginTransaction())
            {
                _session.SaveOrUpdate(entity);
                transaction.Commit();
            }
            return entity.Id;
        }

        public void Delete(PSScript entity)
        {
            using (var transaction = _session.BeginTransaction())
            {
                _session.Delete(entity);
                transaction.Commit();
            }
        }

        public PSScript GetById(int id)
        {
            // The eager fetch loads Variables in the same query; UniqueResult gives null when no
            // script has this id.
            return _session.CreateCriteria<PSScript>().Add(Restrictions.Eq("Id", id))
                .SetFetchMode("Variables", FetchMode.Eager).UniqueResult<PSScript>();
        }

        public ICollection<PSScript> GetAll()
        {
            return _session.CreateCriteria<PSScript>().SetFetchMode("Variables", NHibernate.FetchMode.Eager).List<PSScript>();
        }

        public PagedList<PSScript> GetPaged(int pageIndex, int pageSize)
        {
            // personalize for slow connection (each round trip to DB is a perf hit)
            var totalCount = _session.CreateCriteria<PSScript>().SetProjection(Projections.RowCount()).FutureValue<Int32>();
            // pageIndex is 1-based, so page 3 of size 10 skips 20 rows. ToList runs the pending
            // futures together, so the row count above is already loaded when Value is read.
            var scripts = _session.CreateCriteria<PSScript>().SetFirstResult((pageIndex - 1) * pageSize)
                                                    .SetMaxResults(pageSize).Future<PSScript>().ToList();

            return new PagedList<PSScript>(scripts, pageIndex, pageSize, totalCount.Value);
            
        }

        /// <summary>
        /// Joining scripts to Roles yields one row per matching role, and DistinctRootEntity
        /// collapses those rows. The query applies no offset or limit, so the whole list and its
        /// count are handed to PagedList.
        /// </summary>
        public PagedList<PSScript> GetScriptsForUser(string username, int pageIndex, int pageSize)
        {
            // Ids of roles whose Users include this name; only the argument is lowercased, not the
            // stored column.
            var roleIds = DetachedCriteria.For<UserRole>()
                            .SetProjection(Projections.Property("Id"))
                            .CreateCriteria("Users")
                            .Add(Restrictions.Eq("Username", username.ToLower()));

            // return only the scripts for the logged in user
            var result = _session.CreateCriteria<PSScript>()
                                .CreateCriteria("Roles")
                                .Add(Subqueries.PropertyIn("Id", roleIds))
                                .SetResultTransformer(Transformers.DistinctRootEntity)
                                .List<PSScript>();

            // emulate PagedList
            return new PagedList<PSScript>(result.ToList(), pageIndex, pageSize, result.Count());
        }
    }
}
