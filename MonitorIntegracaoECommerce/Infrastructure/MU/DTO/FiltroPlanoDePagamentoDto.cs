/*
 * Filter for ObterPlanosPagamento: a nullable OidFilial and a string Codigo.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class FiltroPlanoDePagamentoDto
    {
        public int? OidFilial { get; set; }
        public string Codigo { get; set; }
    }
}
