/*
 * Generic outcome wrapper: IderisHttpClient sets Status on every path, fills Resultado only on
 * success, and fills Erro only on failure.
 */
using MonitorIntegracaoECommerce.Enums;

namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class ResultadoOperacao<T>
    {
        public StatusOperacao Status { get; set; }
        public T Resultado { get; set; }
        public ErroOperacao Erro { get; set; }
    }
}
