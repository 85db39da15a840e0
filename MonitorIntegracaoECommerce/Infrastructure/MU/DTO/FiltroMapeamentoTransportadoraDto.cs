/*
 * Filter for a platform with an optional OidFilial and two strings, one per side; only OidFilial
 * is nullable.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class FiltroMapeamentoTransportadoraDto
    {
        public int OidPlataforma { get; set; }
        public int? OidFilial { get; set; }
        public string NomeTransportadoraNoIntegrador { get; set; }
        public string CodigoTransportadoraNoERP { get; set; }
    }
}
