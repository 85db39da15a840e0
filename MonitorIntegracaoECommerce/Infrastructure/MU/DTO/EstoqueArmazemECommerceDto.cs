/*
 * Snapshot written through GravarEstoqueArmazemECommerce: decimal ERP available and reserved
 * quantities beside QuantidadeDisponivelIntegrada. DataEnvio is non-nullable and defaults to
 * DateTime.MinValue if never set.
 */
using System;

namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class EstoqueArmazemECommerceDto
    {
        public int OidPlataforma { get; set; }
        public int IdArmazemErp { get; set; }
        public string CodigoProdutoERP { get; set; }
        public string CodigoInternoERP { get; set; }
        public int IdProdutoIntegrador { get; set; }
        public decimal QuantidadeDisponivelERP { get; set; }
        public decimal QuantidadeReservadaERP { get; set; }
        public decimal QuantidadeDisponivelIntegrada { get; set; }
        public DateTime DataEnvio { get; set; }
    }
}
