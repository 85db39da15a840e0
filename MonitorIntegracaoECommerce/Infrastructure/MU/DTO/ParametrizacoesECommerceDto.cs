/*
 * Name/value string pair, returned in lists by ObterParametrizacaoEcommerce.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class ParametrizacoesECommerceDto
    {
        public string NomeParametro { get; set; }
        public string Valor { get; set; }
    }
}
