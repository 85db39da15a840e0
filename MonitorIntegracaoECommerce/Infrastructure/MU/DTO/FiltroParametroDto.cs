/*
 * Filter for ObterParametro: a NomeInterno string and an optional OidItem.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class FiltroParametroDto
    {
        public string NomeInterno { get; set; }
        public int? OidItem { get; set; }
    }
}
