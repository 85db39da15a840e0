/*
 * List item of ObterNotasVendaPedidoECommerce. NumeroNota, Serie, ChaveDeAcessoNFe, URLSefaz and
 * XMLNF are strings, and DataHoraEmissao is a non-nullable DateTime.
 */
using System;

namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO.Geral
{
    public class NotasPedidoECommerceDto
    {
        public int NumeroOrdem { get; set; }
        public string NumeroNota { get; set; }
        public string Serie { get; set; }
        public string ChaveDeAcessoNFe { get; set; }
        public string URLSefaz { get; set; }
        public string XMLNF { get; set; }
        public DateTime DataHoraEmissao { get; set; }
    }
}
