using System.Collections.Generic;

namespace PSAdmin.Core
{
    /// <summary>
    /// One page of items with the paging it came from; PageIndex counts from 1.
    /// </summary>
    public class PagedList<T> : List<T>
    {
        public PagedList(IEnumerable<T> items, int pageIndex, int pageSize, int totalCount)
            : base(items)
        {
            PageIndex = pageIndex;
            PageSize = pageSize;
            TotalCount = totalCount;
        }

        public int PageIndex { get; private set; }

        public int PageSize { get; private set; }

        public int TotalCount { get; private set; }

        public int TotalPages
        {
            get { return PageSize > 0 ? (TotalCount + PageSize - 1) / PageSize : 0; }
        }
    }
}
