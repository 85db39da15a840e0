/*
 * Payload shared by GravarMuLogIntegracaoSite and AtualizarStatusMuLogIntegracaoSite; extends
 * LogBaseDto with Protocolo, StatusProtocolo and CodigoProdutoIntegrador.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class MuLogIntegracaoSiteDto : LogBaseDto
    {
        public string Protocolo { get; set; }
        public string StatusProtocolo { get; set; }
        public string CodigoProdutoIntegrador { get; set; }
    }
}
