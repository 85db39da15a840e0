/*
 * Payload for LiberarPendenciasPedidoERP. Inconsistencias is an IEnumerable, so a query assigned
 * to it runs only when enumerated, for example during serialization.
 */
using System.Collections.Generic;

namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class LiberarPendenciasDto
    {
        public int Numero { get; set; }
        public string Senha { get; set; }
        public IEnumerable<InconsistenciasDto> Inconsistencias { get; set; }
    }
}
