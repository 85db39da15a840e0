/*
 * Filter for ObterMapeamentoTransportadoraPorMercado. Its two ints are nullable, so each can be
 * left unset rather than sent as 0.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class FiltroMapeamentoTransportadoraPorMercadoDto
    {
        public int? OidPlataforma { get; set; }
        public int? IdMercadoERP { get; set; }
        public string CodigoMercadoIntegrador { get; set; }
        public string NomeTransportadoraNoIntegrador { get; set; }
    }
}
