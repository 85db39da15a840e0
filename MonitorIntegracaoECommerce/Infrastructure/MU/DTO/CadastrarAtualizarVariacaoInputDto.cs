/*
 * Holds one variation's identifiers, flags, dimensions, weights and prices for a platform, with no
 * logic.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class CadastrarAtualizarVariacaoInputDto
    {
        public int OidPlataforma { get; set; }
        public int? CodigoProdutoECommerce { get; set; }
        public string CodigoProduto { get; set; }
        public string Referencia { get; set; }
        public bool? EstoqueInfinito { get; set; }
        public bool? IntegradoSite { get; set; }

        /// <summary>
        /// These decimals are not nullable, so any left unset read as 0 and cannot be told apart
        /// from an explicit zero, unlike the bool? flags above.
        /// </summary>
        public decimal Altura { get; set; }
        public decimal Largura { get; set; }
        public decimal Comprimento { get; set; }
        public decimal PesoKg { get; set; }
        public decimal PesoCubico { get; set; }
        public decimal AlturaReal { get; set; }
        public decimal LarguraReal { get; set; }
        public decimal ComprimentoReal { get; set; }
        public decimal PesoRealKg { get; set; }
        public decimal Preco { get; set; }
        public decimal PrecoLista { get; set; }
        public decimal PercentualAcrescimoPrecoLista { get; set; }
    }
}
