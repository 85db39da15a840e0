namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    /// <summary>
    /// Read model of one variation of a product, including a Principal flag and its ValorVariacao
    /// string.
    /// </summary>
    public class VariacaoProdutoCommerceOutputDto
    {
        public int Id { get; set; }
        public string CodigoProdutoErp { get; set; }
        public int Codigo { get; set; }
        public string Referencia { get; set; }
        public string Nome { get; set; }
        public bool Principal { get; set; }
        public string ValorVariacao { get; set; }
    }
}
