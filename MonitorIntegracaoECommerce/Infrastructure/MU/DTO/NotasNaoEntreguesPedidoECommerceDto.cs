/*
 * List item of ObterNotasNaoEntreguesPedidoECommerceERP. NumOrd is an int; CodTran and
 * ChaveDeAcessoNFe are strings.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class NotasNaoEntreguesPedidoECommerceDto
    {
        public int NumOrd { get; set; }
        public string CodTran { get; set; }
        public string ChaveDeAcessoNFe { get; set; }
    }
}
