/*
 * Writes user events through an injected NHibernate session and reads them back a page at a time,
 * newest first. Saving inserts inside its own committed transaction. Paging batches the total row
 * count and the page query as futures, so both come back in one round trip.
 */
using PSAdmin.Core.Domain;
using PSAdmin.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using PSAdmin.Core;

namespace PSAdmin.Data.Repositories
{
    public class UserEventRepository : IUserEventRepository
    {
        private ISession _session;

        public UserEventRepository(ISession session)
        {
            _session = session;
        }
        
        /// <summary>
        /// Save, unlike SaveOrUpdate, always inserts; Id is read after commit, so the assigned key
        /// is returned.
        /// </summary>
        public Guid Save(UserEvent entity)
        {
            using (ITransaction transaction = _session.BeginTransaction())
            {
                _session.Save(entity);
                transaction.Commit();
            }
            return entity.Id;
        }

        public void Delete(UserEvent entity)
        {
            throw new NotImplementedException();
        }

        public UserEvent GetById(Guid id)
        {
            throw new NotImplementedException();
        }

        public ICollection<UserEvent> GetAll()
        {
            throw new NotImplementedException();
        }

        public PagedList<UserEvent> GetPaged(int pageIndex, int pageSize)
        {
            // personalize for slow connection (each round trip to DB is a perf hit)
            var totalCount = _session.CreateCriteria<UserEvent>().SetProjection(Projections.RowCount()).FutureValue<Int32>();
            // Order with false sorts DateCreated descending. pageIndex is 1-based, so page 2 of
            // size 25 skips 25 rows.
            var events = _session.CreateCriteria<UserEvent>().SetFirstResult((pageIndex - 1) * pageSize)
                                                    .SetMaxResults(pageSize).AddOrder(new Order("DateCreated", false)).Future<UserEvent>().ToList();

            return new PagedList<UserEvent>(events, pageIndex, pageSize, totalCount.Value);
        }
    }
}
