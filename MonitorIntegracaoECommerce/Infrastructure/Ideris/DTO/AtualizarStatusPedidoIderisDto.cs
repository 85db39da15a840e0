/*
 * Lowercase request fields for setting an order's status: orderId, statusId and strId.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class AtualizarStatusPedidoIderisDto
    {
        public int orderId { get; set; }
        public int statusId { get; set; }
        public string strId { get; set; }
    }
}
