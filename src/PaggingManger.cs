/*
 * Cuts a sequence down to one page and also returns the page count and total item count.
 */
namespace Obrabex.Manager
{
    public static class PaggingManger<T>
    {
        public static (List<T>, int, int) CreateWithPageNum(IEnumerable<T> items, int pageSize, int pageNum)
        {
            var all = items.ToList();
            // pageNum is 1-based, and the page count rounds up: 5 items with pageSize 2 give
            // (5+1)/2 = 3 pages.
            return (all.Skip((pageNum - 1) * pageSize).Take(pageSize).ToList(), (all.Count + pageSize - 1) / pageSize, all.Count);
        }
    }
}
