/*
 * An Id and Description pair with no logic; when unset it holds Id 0 and a null Description.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class StatusPedidoIderisDto
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }
}
