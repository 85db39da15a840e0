/*
 * Filter whose three fields are all nullable, so any of them can be left unset.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class FiltroControleIntegracaoPedidoECommerceDto
    {
        public int? OidPlataforma { get; set; }
        public string NumeroPedidoIntegrador { get; set; }
        public int? NumeroPedidoErp { get; set; }
    }
}
