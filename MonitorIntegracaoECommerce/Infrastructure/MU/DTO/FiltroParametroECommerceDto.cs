/*
 * Base filter for ObterParametroEcommerce, which FiltroParametrizacoesECommerceDto extends.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class FiltroParametroECommerceDto
    {
        public string NomeInternoParametro { get; set; }
        public int? OidPlataforma { get; set; }
    }
}
