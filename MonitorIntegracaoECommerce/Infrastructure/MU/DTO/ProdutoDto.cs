/*
 * Line inside PedidoDto.Produtos: a string Codigo, decimal Quantidade and Preco, and a string
 * TipoEntregaPedido.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class ProdutoDto
    {
        public string Codigo { get; set; }
        public decimal Quantidade { get; set; }
        public decimal Preco { get; set; }
        public string TipoEntregaPedido { get; set; }
    }
}
