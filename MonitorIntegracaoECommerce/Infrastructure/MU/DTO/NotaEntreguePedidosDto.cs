/*
 * List item of ObterNotasComEntregaConfirmadaNaExpedicao, pairing NumeroPedidoErp and
 * NumeroPedidoIntegrador with NumeroOrdem and NumeroNota.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class NotaEntreguePedidosDto
    {
        public int NumeroPedidoErp { get; set; }
        public string NumeroPedidoIntegrador { get; set; }
        public int NumeroOrdem { get; set; }
        public string NumeroNota { get; set; }
    }
}
