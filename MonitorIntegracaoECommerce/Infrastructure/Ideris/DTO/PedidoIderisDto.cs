/*
 * Short form of an order, with member names shared with PedidoDetalhadoIderisDto.
 */
using System;

namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class PedidoIderisDto
    {
        public int Id { get; set; }
        public string code { get; set; }
        public DateTime created { get; set; }
        public string marketplaceName { get; set; }
        public int statusId { get; set; }
        public string statusDescription { get; set; }
        public string orderPackId { get; set; }
    }
}
