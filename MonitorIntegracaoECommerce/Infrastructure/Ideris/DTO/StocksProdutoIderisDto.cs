/*
 * One stock count keyed by warehouseId; both properties are plain ints with lower camel case
 * names.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class StocksProdutoIderisDto
    {
        public int warehouseId { get; set; }
        public int currentStock { get; set; }
    }
}
