/*
 * List item of ObterPedidosNaoEncerrados. Itens and ItensFaturados are separate int counts, and
 * nothing in the type keeps ItensFaturados at or below Itens.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO.Geral
{
    public class PedidosNaoEncerradosDto
    {
        public int NumeroPedido { get; set; }
        public string NumeroPedidoECommerce { get; set; }
        public string IdPedidoECommerce { get; set; }
        public string SitVen { get; set; }
        public string StatusECommerce { get; set; }
        public string MarketPlace { get; set; }
        public int Itens { get; set; }
        public int ItensFaturados { get; set; }
    }
}
