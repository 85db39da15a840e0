/*
 * Result of ObterInconsistenciasPedidoERP, wrapping a single DomainDataDto.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class ObterInconsistenciasPedidoDto
    {
        public DomainDataDto DomainData { get; set; }
    }
}
