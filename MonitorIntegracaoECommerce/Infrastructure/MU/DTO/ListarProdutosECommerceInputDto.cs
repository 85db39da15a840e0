/*
 * Paging filter for a platform with two boolean switches.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class ListarProdutosECommerceInputDto
    {
        public int OidPlataforma { get; set; }
        /// <summary>
        /// Defaults give page 1 of size 10, so an instance with only OidPlataforma set still
        /// carries a valid first page.
        /// </summary>
        public int TamanhoPagina { get; set; } = 10;
        public int NumeroPagina { get; set; } = 1;
        public bool BuscarAtualizacaoIntegrador { get; set; }
        public bool IntegradoSite { get; set; }
    }
}
