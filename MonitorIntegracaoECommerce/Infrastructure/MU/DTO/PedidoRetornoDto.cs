/*
 * Result of GravarPedidoApiMU. DomainData is typed object, so callers must cast or reparse it.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class PedidoRetornoDto
    {
        public object DomainData { get; set; }
        public int Numero { get; set; }
    }
}
