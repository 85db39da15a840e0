using System.Collections.Generic;

namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    /// <summary>
    /// Product as read back from Ideris: the create fields plus its Id and technical
    /// specifications, with images as objects.
    /// </summary>
    public class ProdutoIderisDto
    {
        /// <summary>
        /// Ideris Id, which ProdutoService stores as IdProdutoIntegrador when it updates an
        /// existing product.
        /// </summary>
        public int Id { get; set; }
        public string Titulo { get; set; }
        public int MarcaIdIderis { get; set; }
        public int CategoriaIdIderis { get; set; }
        public int DepartamentoIdIderis { get; set; }
        public int StatusId { get; set; }
        public string Tipo { get; set; }
        public string Sku { get; set; }
        public int QuantidadeEstoquePrincipal { get; set; }
        public string DescricaoLonga { get; set; }
        public string Modelo { get; set; }
        public string Garantia { get; set; }
        public decimal Peso { get; set; }
        public decimal Comprimento { get; set; }
        public decimal Largura { get; set; }
        public decimal Altura { get; set; }
        public decimal PesoEmbalagem { get; set; }
        public decimal ComprimentoEmbalagem { get; set; }
        public decimal LarguraEmbalagem { get; set; }
        public decimal AlturaEmbalagem { get; set; }
        public decimal ValorCusto { get; set; }
        public decimal ValorVenda { get; set; }
        /// <summary>
        /// Each image is an ImagemIderisDto with a Url, not a plain string.
        /// </summary>
        public List<ImagemIderisDto> Imagem { get; set; }
        /// <summary>
        /// Typed as object, so no shape is fixed for the specifications.
        /// </summary>
        public object EspecificacoesTecnicas { get; set; }
    }
}
