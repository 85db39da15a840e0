/*
 * Result type of ObterDadosPedidoPorReferencia: an int Numero and a string NumeroPedidoIntegrador.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class BuscaPedidoPorReferenciaRetornoDto
    {
        public int Numero { get; set; }
        public string NumeroPedidoIntegrador { get; set; }
    }
}
