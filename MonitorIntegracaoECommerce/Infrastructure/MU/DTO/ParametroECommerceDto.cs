/*
 * List item of ObterParametroEcommerce, carrying only NomeParametro and no value.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class ParametroECommerceDto
    {
        public string NomeParametro { get; set; }
    }
}
