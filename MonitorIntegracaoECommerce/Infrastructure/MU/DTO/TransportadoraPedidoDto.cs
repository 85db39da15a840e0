/*
 * Nested in PedidoDto.Transportadora: a string CodigoTransportadora and an int TipoFrete.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class TransportadoraPedidoDto
    {
        public string CodigoTransportadora { get; set; }
        public int TipoFrete { get; set; }
    }
}
