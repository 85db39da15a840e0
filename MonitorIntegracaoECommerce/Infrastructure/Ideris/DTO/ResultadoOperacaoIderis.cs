/*
 * IderisHttpClient fills ObjetoRetorno from the response result, and fills Total from its paging
 * total, or 0 when there is no paging.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class ResultadoOperacaoIderis<T>
    {
        public T ObjetoRetorno { get; set; }
        public int Total { get; set; }
    }
}
