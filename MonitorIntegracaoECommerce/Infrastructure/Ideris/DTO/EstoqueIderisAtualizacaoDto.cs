/*
 * Stock update for one item: its SKU and current stock quantity.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class EstoqueIderisAtualizacaoDto
    {
        public string Sku { get; set; }
        public int CurrentStock { get; set; }
    }
}
