/*
 * Filter for ObterProdutoErp, keyed by OidPlataforma and CodigoProdutoIntegrador.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class FiltroProdutoMuDto
    {
        public int? OidPlataforma { get; set; }
        public string CodigoProdutoIntegrador { get; set; }
    }
}
