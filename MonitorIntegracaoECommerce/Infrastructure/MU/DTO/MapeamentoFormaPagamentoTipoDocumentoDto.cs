/*
 * Row of ObterMapeamentoFormaPagamentoTipoDocumento, linking NomeDocumentoIntegrador to
 * OidFormaPagamento, OidTipoDocumento and an int NumeroParcelas within one OidPlataforma.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class MapeamentoFormaPagamentoTipoDocumentoDto
    {
        public int OidPlataforma { get; set; }
        public string NomeDocumentoIntegrador { get; set; }
        public int OidFormaPagamento { get; set; }
        public int OidTipoDocumento { get; set; }
        public int NumeroParcelas { get; set; }
    }
}
