/*
 * Filter combining a platform id, the NomeDocumentoIntegrador string and the integer
 * NumeroParcelas.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class FiltroMapeamentoFormaPagamentoTipoDocumentoDto
    {
        /// <summary>
        /// OID da plataforma e-commerce
        /// </summary>
        public int OidPlataforma { get; set; }
        public string NomeDocumentoIntegrador { get; set; }
        public int NumeroParcelas { get; set; }
    }
}
