/*
 * Result of ObterProdutoErp. It keeps IdProdutoErp and CodigoProdutoErp beside IdProdutoIntegrador
 * and CodigoProdutoIntegrador, plus Referencia, Nome and a decimal Preco.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class SkuProdutoECommerceDto
    {
        public int Id { get; set; }
        public int IdProdutoErp { get; set; }
        public string CodigoProdutoErp { get; set; }
        public int IdProdutoIntegrador { get; set; }
        public string CodigoProdutoIntegrador { get; set; }
        public string Referencia { get; set; }
        public string Nome { get; set; }
        public decimal Preco { get; set; }
    }
}
