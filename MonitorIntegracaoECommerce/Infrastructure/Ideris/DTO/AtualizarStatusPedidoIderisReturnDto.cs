/*
 * Reply flag telling whether an order status update succeeded.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class AtualizarStatusPedidoIderisReturnDto
    {
        public bool AtualizadoComSucesso { get; set; }
    }
}
