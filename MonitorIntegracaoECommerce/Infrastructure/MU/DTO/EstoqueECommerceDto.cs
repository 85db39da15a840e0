/*
 * Paged item of ObterEstoqueErpParaSalvarNoEcommerce. It mirrors EstoqueArmazemECommerceDto but
 * spells the suffix Erp, adds CodigoProdutoIntegrador, and has DataHoraConsulta instead of
 * DataEnvio. Copying between the two therefore goes field by field, not by matching names.
 */
using System;

namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class EstoqueECommerceDto
    {
        public int OidPlataforma { get; set; }
        public int IdArmazemErp { get; set; }
        public string CodigoProdutoErp { get; set; }
        public string CodigoInternoErp { get; set; }
        public int IdProdutoIntegrador { get; set; }
        public string CodigoProdutoIntegrador { get; set; }
        public decimal QuantidadeDisponivelErp { get; set; }
        public decimal QuantidadeReservadaErp { get; set; }
        public decimal QuantidadeDisponivelASerIntegrada { get; set; }
        public DateTime DataHoraConsulta { get; set; }
    }
}
