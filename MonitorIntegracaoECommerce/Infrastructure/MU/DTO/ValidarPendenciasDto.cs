/*
 * Payload for ObterInconsistenciasPedidoERP, holding only the int Numero.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class ValidarPendenciasDto
    {
        public int Numero { get; set; }
    }
}
