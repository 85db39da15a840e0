/*
 * Payload for both AtualizarControleEntregaNotaFiscalPedidoECommerce and
 * GerarControleIntegracaoNotaFiscalPedidoECommerce. DataEntrega is nullable, so it may be absent.
 */
using System;

namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO.Geral
{
    public class ControleIntegracaoNotaFiscalPedidoDto
    {
        public int OidPlataforma { get; set; }
        public int NumeroPedidoErp { get; set; }
        public int NumOrd { get; set; }
        public DateTime? DataEntrega { get; set; }
    }
}
