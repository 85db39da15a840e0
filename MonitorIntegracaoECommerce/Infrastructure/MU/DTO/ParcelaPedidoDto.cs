/*
 * One entry of PedidoDto.Parcelas. Vencimento is a non-nullable DateTime, so an unset due date
 * becomes DateTime.MinValue.
 */
using System;

namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class ParcelaPedidoDto
    {
        public int IdTipoDocumento { get; set; }
        public decimal Valor { get; set; }
        public int QuantidadeParcelasCartao { get; set; }
        public decimal ValorParcelasCartao { get; set; }
        public DateTime Vencimento { get; set; }
    }
}
