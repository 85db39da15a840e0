/*
 * Paged item of ObterProdutosErpParaSalvarNoEcommerce. Measures come in two sets, Real and
 * ParaFrete, each with weight, length, width and height. The names carry Kg and Cm, but nothing
 * here converts or checks units. CodigoMarca, CodigoDepartamento and CodigoSubCategoria are ints
 * defaulting to 0, so a zero code cannot be told apart from an absent one.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class ProdutoECommerceDto
    {
        public int IdProdutoErp { get; set; }
        public int IdProdutoIntegrador { get; set; }
        public string CodigoProdutoIntegrador { get; set; }
        public string Titulo { get; set; }
        public string Descricao { get; set; }
        public string Ean { get; set; }
        public string Modelo { get; set; }
        public int CodigoMarca { get; set; }
        public int CodigoDepartamento { get; set; }
        public int CodigoSubCategoria { get; set; }
        public decimal PesoRealKg { get; set; }
        public decimal ComprimentoRealCm { get; set; }
        public decimal LarguraRealCm { get; set; }
        public decimal AlturaRealCm { get; set; }
        public decimal PesoParaFreteKg { get; set; }
        public decimal ComprimentoParaFreteCm { get; set; }
        public decimal LarguraParaFreteCm { get; set; }
        public decimal AlturaParaFreteCm { get; set; }
        public decimal PrecoVenda { get; set; }
    }
}
