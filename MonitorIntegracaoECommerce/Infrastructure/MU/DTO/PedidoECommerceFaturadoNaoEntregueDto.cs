/*
 * List item of ObterPedidosFaturadosNaoEntreguesERP, holding an int NumeroPedidoErp and a string
 * NumeroPedidoIntegrador.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class PedidoECommerceFaturadoNaoEntregueDto
    {
        public int NumeroPedidoErp { get; set; }
        public string NumeroPedidoIntegrador { get; set; }
    }
}
