using System;
using System.Collections.Generic;

namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    /// <summary>
    /// Product read model: codes, text, status flags, the time it was read and its list of
    /// variations.
    /// </summary>
    public class ProdutoECommerceOutputDto
    {
        public int Codigo { get; set; }
        public string Referencia { get; set; }
        public int Id { get; set; }
        public int IdSkuECommerce { get; set; }
        public string CodigoProdutoErp { get; set; }
        public string Titulo { get; set; }
        public string Descricao { get; set; }
        public bool Desativado { get; set; }
        public bool IntegradoSite { get; set; }
        public bool PossuiVariacao { get; set; }
        public DateTime DataHoraConsulta { get; set; }
        /// <summary>
        /// No initializer, so Variacoes stays null until set; check before iterating.
        /// </summary>
        public List<VariacaoProdutoCommerceOutputDto> Variacoes { get; set; }
    }
}
