/*
 * Result of LiberarPendenciasPedidoERP, wrapping a single DomainDataDto.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class RetornoLiberarPendenciasDto
    {
        public DomainDataDto DomainData { get; set; }
    }
}
