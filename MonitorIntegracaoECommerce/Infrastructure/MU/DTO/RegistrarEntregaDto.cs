/*
 * Payload for RegistrarEntregaPedidoECommerce. Here DataEntrega is non-nullable, unlike in
 * ControleIntegracaoNotaFiscalPedidoDto, and AtualizarControleEntregaNotaFiscalECommerce is a
 * plain bool that defaults to false.
 */
using System;

namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class RegistrarEntregaDto
    {
        public int NumOrdNotaSaida { get; set; }
        public DateTime DataEntrega { get; set; }
        public string CodigoTransportadora { get; set; }
        public bool AtualizarControleEntregaNotaFiscalECommerce { get; set; }
    }
}
