/*
 * Paging block with total, offset, limit and count, carried by IderisResultDto.paging.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class IderisPagingDto
    {
        public int Total { get; set; }
        public int Offset { get; set; }
        public int Limit { get; set; }
        public int Count { get; set; }
    }
}
