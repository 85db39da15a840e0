/*
 * Page of results of type T with paging counters, plus the call string and raw JSON returned by
 * the API.
 */
using System.Collections.Generic;
using System.Linq;

namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class IderisResponseReturnDto<T>
    {
        public IEnumerable<T> Entities { get; set; }
        /// <summary>
        /// False for a null or an empty Entities sequence; it is computed on each read.
        /// </summary>
        public bool HasEntities { get { return Entities != null && Entities.Any(); } }

        public int ActualPage { get; set; }
        public bool IsLastPage { get; set; }
        public int PageCount { get; set; }
        public int PageSize { get; set; }
        public int RowsCount { get; set; }
        public int StartIndex { get; set; }

        public string StringChamadaApi { get; set; }
        public string JsonRetornoApi { get; set; }
    }
}
