using System.Collections.Generic;

namespace PSAdmin.Core.Interfaces
{
    /// <summary>
    /// What every repository offers; pageIndex counts from 1.
    /// </summary>
    public interface IRepository<T, TId>
    {
        TId Save(T entity);
        void Delete(T entity);
        T GetById(TId id);
        ICollection<T> GetAll();
        PagedList<T> GetPaged(int pageIndex, int pageSize);
    }
}
