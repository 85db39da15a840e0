/*
 * Filter object holding one string property, NumeroPedidoIntegrador, and nothing else.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class FiltroBuscaPorReferenciaDto
    {
        public string NumeroPedidoIntegrador { get; set; }
    }
}
