/*
 * List item of ObterConfiguracaoPlataformaEcommerce. Its OidFilial, CodigoVendedor and OidTpo have
 * same-named counterparts in PedidoDto.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class PlataformaECommerceDto
    {
        public int OidFilial { get; set; }
        public string CodigoVendedor { get; set; }
        public int OidTpo { get; set; }
        public bool CancelaPedidoIntegrador { get; set; }
    }
}
