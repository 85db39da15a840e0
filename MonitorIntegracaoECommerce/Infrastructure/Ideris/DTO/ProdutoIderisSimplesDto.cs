/*
 * Plain product record in the Ideris DTO set: an integer Id, text codes and Type, and two lists,
 * ProdutoComposto and Stocks, that stay null until assigned.
 */
using System.Collections.Generic;

namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class ProdutoIderisSimplesDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Sku { get; set; }
        public string Ean { get; set; }
        public string Type { get; set; }
        public List<ProdutoCompostoIderisDto> ProdutoComposto { get; set; }
        public List<StocksProdutoIderisDto> Stocks { get; set; }
    }
}
