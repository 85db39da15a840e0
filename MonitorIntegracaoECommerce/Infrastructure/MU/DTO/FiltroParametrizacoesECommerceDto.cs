/*
 * Adds a nullable OidFilial to the base parameter filter; used by ObterParametrizacaoEcommerce.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class FiltroParametrizacoesECommerceDto : FiltroParametroECommerceDto
    {
        public int? OidFilial { get; set; }
    }
}
