/*
 * Payload for AtualizarControleIntegracaoPedidoECommerce. DataEncerramento is nullable, while the
 * two int keys default to 0.
 */
using System;

namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO.Log
{
    public class AtualizarControleIntegracaoPedidoDto
    {
        public int OidPlataforma { get; set; }
        public int NumeroPedidoERP { get; set; }
        public string NumeroPedidoIntegrador { get; set; }
        public string StatusPedidoIntegrador { get; set; }
        public DateTime? DataEncerramento { get; set; }
    }
}
