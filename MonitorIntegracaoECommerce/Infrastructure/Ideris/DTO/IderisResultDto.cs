/*
 * Wraps a result of type T together with its paging block, using lowercase member names.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class IderisResultDto<T>
    {
        public T result { get; set; }
        public IderisPagingDto paging { get; set; }
    }
}
