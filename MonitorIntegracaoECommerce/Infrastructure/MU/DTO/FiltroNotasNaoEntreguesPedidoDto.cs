/*
 * Filter for ObterNotasNaoEntreguesPedidoECommerceERP; both keys are nullable ints.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class FiltroNotasNaoEntreguesPedidoDto
    {
        public int? OidPlataforma { get; set; }
        public int? NumPedErp { get; set; }
    }
}
