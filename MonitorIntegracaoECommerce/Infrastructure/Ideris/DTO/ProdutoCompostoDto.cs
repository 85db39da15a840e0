/*
 * Linked product in a composite: id, SKU and quantity. Same members as ProdutoCompostoIderisDto.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class ProdutoCompostoDto
    {
        public int IdProdutoVinculado { get; set; }
        public string SkuProdutoVinculado { get; set; }
        public int QuantidadeProdutoVinculado { get; set; }
    }
}
