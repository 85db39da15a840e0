/*
 * ObterPlanosPagamento returns an array of these: an Oid plus string Codigo and Descricao.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class PlanoDePagamentoDto
    {
        public int Oid { get; set; }
        public string Codigo { get; set; }
        public string Descricao { get; set; }
    }
}
