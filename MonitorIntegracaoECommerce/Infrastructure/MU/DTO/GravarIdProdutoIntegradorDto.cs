/*
 * Payload for GravarIdProdutoIntegradorApiMU. IntegradoSite is an int, not a bool, so the
 * receiving side decides which values it accepts.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class GravarIdProdutoIntegradorDto
    {
        public int IdProdutoIntegrador { get; set; }
        public int IdProdutoErp { get; set; }
        public string CodigoProdutoIntegrador { get; set; }
        public int IntegradoSite { get; set; }
    }
}
