/*
 * Payload for GravarMuLogPedidoSite; extends LogBaseDto with NumeroPedidoIntegrador,
 * NumeroPedidoERP and a string Status.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class MuLogIntegracaoPedidoDto : LogBaseDto
    {
        public string NumeroPedidoIntegrador { get; set; }
        public int NumeroPedidoERP { get; set; }
        public string Status { get; set; }
    }
}
