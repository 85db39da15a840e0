/*
 * Groups a type code and its description with a sequence of InconsistenciasDto entries.
 */
using System.Collections.Generic;

namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class DomainDataDto
    {
        public string DescricaoTipo { get; set; }
        public IEnumerable<InconsistenciasDto> Inconsistencias { get; set; }
        public string Tipo { get; set; }
    }
}
