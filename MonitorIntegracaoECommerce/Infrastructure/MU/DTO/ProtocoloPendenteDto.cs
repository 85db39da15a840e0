/*
 * Paged item of ObterProtocolosPendentesIntegracaoProduto. It shares Protocolo, StatusProtocolo
 * and CodigoProdutoIntegrador with MuLogIntegracaoSiteDto, so those values can be copied name for
 * name.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class ProtocoloPendenteDto
    {
        public int Id { get; set; }
        public string Objeto { get; set; }
        public string Codigo { get; set; }
        public string Protocolo { get; set; }
        public string StatusProtocolo { get; set; }
        public string CodigoProdutoIntegrador { get; set; }
    }
}
