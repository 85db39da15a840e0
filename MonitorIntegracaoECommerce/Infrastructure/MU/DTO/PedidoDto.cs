/*
 * Payload sent whole through GravarPedidoApiMU. It nests ClientePedidoDto and
 * TransportadoraPedidoDto, plus lists of ParcelaPedidoDto and ProdutoDto that stay null unless
 * assigned. PrevisaoEntrega is the only nullable date, so DataCriacao and DataPedidoIntegrador
 * fall back to DateTime.MinValue when unset. OidFilial, OidTpo and CodigoVendedor share names with
 * PlataformaECommerceDto fields.
 */
using System;
using System.Collections.Generic;

namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class PedidoDto
    {
        public string token { get; set; }
        public DateTime DataCriacao { get; set; }
        public string CodigoVendedor { get; set; }
        public int OidFilial { get; set; }
        public int OidTpo { get; set; }
        public bool ParcelarFrete { get; set; }
        public string EmailPedido { get; set; }
        public ClientePedidoDto Cliente { get; set; }
        public string Situacao { get; set; }
        public int codigoFormaPagamento { get; set; }
        public int codigoTipoDocumento { get; set; }
        public decimal TotalPedido { get; set; }
        public decimal ValorDesconto { get; set; }
        public decimal ValorFrete { get; set; }
        public decimal OutrasDespesasInclusas { get; set; }
        public DateTime? PrevisaoEntrega { get; set; }
        public TransportadoraPedidoDto Transportadora { get; set; }
        public int OrigemPedido { get; set; }
        public string IdPedidoOrigem { get; set; }
        public int QuantidadeParcelaCartao { get; set; }
        public List<ParcelaPedidoDto> Parcelas { get; set; }
        public List<ProdutoDto> Produtos { get; set; }
        public string Observacao { get; set; }
        public string NumeroPedidoIntegrador { get; set; }
        public DateTime DataPedidoIntegrador { get; set; }
        public int IdPedidoIntegrador { get; set; }
        public string StatusPedidoIntegrador { get; set; }
    }
}
