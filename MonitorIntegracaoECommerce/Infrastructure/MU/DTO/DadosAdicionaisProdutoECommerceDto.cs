/*
 * Serves as both the input and the result of the Gravar...ProdutoECommerceApiMU methods, so each
 * call returns the same shape it sent.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class DadosAdicionaisProdutoECommerceDto
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public int OidPlataforma { get; set; }
    }
}
