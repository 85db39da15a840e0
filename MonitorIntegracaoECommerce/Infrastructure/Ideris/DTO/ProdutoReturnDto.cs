/*
 * Flat product record holding ids, text fields, two sets of four decimal measures (product and
 * Embalagem) and two decimal values. Unset ints default to 0 and decimals to 0m, so a zero cannot
 * be told apart from a missing value. CaminhoImagem and ProdutoComposto stay null unless assigned.
 */
using System.Collections.Generic;

namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class ProdutoReturnDto
    {
        public int IdProdutoIntegrador { get; set; }
        public string Titulo { get; set; }
        public string Sku { get; set; }
        public string Ean { get; set; }
        public int MarcaId { get; set; }
        public int CategoriaId { get; set; }
        public int DepartamentoId { get; set; }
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
        public List<string> CaminhoImagem { get; set; }
        /// <summary>
        /// Uses ProdutoCompostoDto, not the ProdutoCompostoIderisDto type that
        /// ProdutoIderisSimplesDto and SkuDto carry.
        /// </summary>
        public List<ProdutoCompostoDto> ProdutoComposto { get; set; }
    }
}
