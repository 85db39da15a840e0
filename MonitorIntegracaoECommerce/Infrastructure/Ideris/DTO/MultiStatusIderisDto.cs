/*
 * Marketplace status code and message pair, both kept as text.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class MultiStatusIderisDto
    {
        public string StatusCodeMarketplace { get; set; }
        public string MensagemMarketplace { get; set; }
    }
}
