using System;

namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    /// <summary>
    /// Flat read model of one SKU: identifiers, prices, declared and real dimensions and weights,
    /// flags, an offer window, EAN and two variation values.
    /// </summary>
    public class SkuProdutoECommerceOutputDto
    {
        public int Id { get; set; }
        public string CodigoProduto { get; set; }
        public int PlataformaECommerceOid { get; set; }
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string Referencia { get; set; }
        public int ProdutoECommerceId { get; set; }
        public int? MarcaECommerceId { get; set; }
        public decimal Preco { get; set; }
        public decimal PrecoDeLista { get; set; }
        public decimal PercentualAcrescimoPrecoLista { get; set; }
        public decimal Altura { get; set; }
        public decimal Comprimento { get; set; }
        public decimal Largura { get; set; }
        public decimal PesoKilos { get; set; }
        public decimal PesoCubico { get; set; }
        /// <summary>
        /// One of the few nullable values here: it stays null when absent, while the plain decimals
        /// default to 0.
        /// </summary>
        public decimal? MultiplicadorUnidade { get; set; }
        public string Unidade { get; set; }
        public string ModalidadeFrete { get; set; }
        public bool Kit { get; set; }
        public decimal AlturaReal { get; set; }
        public decimal ComprimentoReal { get; set; }
        public decimal LarguraReal { get; set; }
        public decimal PesoRealKilos { get; set; }
        public bool EstoqueInfinito { get; set; }
        public bool Desativado { get; set; }
        public bool IntegradoSite { get; set; }
        /// <summary>
        /// Both offer bounds are nullable, so either end of the window can be missing.
        /// </summary>
        public DateTime? InicioOferta { get; set; }
        public DateTime? FimOferta { get; set; }
        public bool ProdutoSemVariacao { get; set; }
        public string CodigoEan { get; set; }
        public string Variacao1 { get; set; }
        public string Variacao2 { get; set; }
        public DateTime? DataAtualizacaoCadastro { get; set; }
    }
}
