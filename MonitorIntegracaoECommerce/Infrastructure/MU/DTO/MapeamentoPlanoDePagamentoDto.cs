/*
 * Row of ObterMapeamentoPlanoDePagamento. Compared with MapeamentoFormaPagamentoTipoDocumentoDto,
 * it adds CodigoMercadoIntegrador and IdMercadoERP, and it holds MaximoParcelas where that type
 * holds NumeroParcelas.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class MapeamentoPlanoDePagamentoDto
    {
        public int OidPlataforma { get; set; }
        public string CodigoMercadoIntegrador { get; set; }
        public int IdMercadoERP { get; set; }
        public string NomeDocumentoIntegrador { get; set; }
        public int OidPlanoDePagamento { get; set; }
        public int OidTipoDocumento { get; set; }
        public int MaximoParcelas { get; set; }
    }
}
