/*
 * Filter combining platform, integrator and ERP identifiers with a document name and the integer
 * MaximoParcelas; none of its fields is nullable.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class FiltroMapeamentoPlanoDePagamentoDto
    {
        public int OidPlataforma { get; set; }
        public string CodigoMercadoIntegrador { get; set; }
        public int IdMercadoERP { get; set; }
        public string NomeDocumentoIntegrador { get; set; }
        public int MaximoParcelas { get; set; }
    }
}
