/*
 * Holds one e-commerce order's integration control record: the ERP order number, the integrator's
 * identifiers and status, lifecycle dates, automatic invoicing and receipt situations, marketplace
 * fees, payment entries and raw JSON payloads. It has no behavior and only carries these values
 * between layers.
 */
using System;
using System.Collections.Generic;

namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class ControleIntegracaoPedidoECommerceDto
    {
        public int OidPlataforma { get; set; }
        public int NumeroPedidoErp { get; set; }
        public string NumeroPedidoIntegrador { get; set; }
        /// <summary>
        /// Not nullable, so when never assigned it stays DateTime.MinValue rather than null.
        /// </summary>
        public DateTime DataPedidoIntegrador { get; set; }
        public string StatusECommerce { get; set; }
        public DateTime? DataImportacao { get; set; }
        public DateTime? DataAtualizacao { get; set; }
        public DateTime? DataEncerramento { get; set; }
        public string NumeroPedidoSequencial { get; set; }
        public int SituacaoFaturamentoAutomatico { get; set; }
        public DateTime? DataFaturamentoAutomatico { get; set; }
        public int SituacaoRecebimentoAutomatico { get; set; }
        public DateTime? DataRecebimentoAutomatico { get; set; }
        public DateTime? DataConfirmacaoEntrega { get; set; }
        public DateTime? DataEntrega { get; set; }
        public int IdPedidoIntegrador { get; set; }
        public string StatusPedidoIntegrador { get; set; }
        public string MarketPlace { get; set; }
        public int IdMercadoECommerce { get; set; }
        /// <summary>
        /// Nullable fees keep an absent fee (null) apart from a fee of zero.
        /// </summary>
        public decimal? TaxaMercadoPago { get; set; }
        public decimal? TaxaMercadoLivre { get; set; }
        public decimal? TarifaVenda { get; set; }
        public string CodigoEntrega { get; set; }
        /// <summary>
        /// Not initialized, so it is null until a list is assigned.
        /// </summary>
        public IList<ControleIntegracaoPedidoPagamentosDto> FormasDePagamento { get; set; }
        public string JsonCriacaoPedido { get; set; }
        public string JsonPlataformaIntegracao { get; set; }
    }
}
