/*
 * Filter for ObterMetodoMapeamentoDocumentoECommerce, holding a single nullable IdMercadoERP.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class FiltroMetodoMapeamentoDocumentoDto
    {
        public int? IdMercadoERP { get; set; }
    }
}
