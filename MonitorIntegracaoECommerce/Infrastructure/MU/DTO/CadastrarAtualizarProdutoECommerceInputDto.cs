/*
 * Carries one platform's product fields as settable properties, with no logic of its own.
 */
using System.Collections.Generic;

namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class CadastrarAtualizarProdutoECommerceInputDto
    {
        /// <summary>
        /// The int? and bool? members, like the list and the strings, start as null, so an unset
        /// value stays distinguishable from 0 or false.
        /// </summary>
        public int OidPlataforma { get; set; }
        public int? Codigo { get; set; }
        public string Nome { get; set; }
        public string Descricao { get; set; }
        public string DescricaoCurta { get; set; }
        public int? IdMarcaECommerce { get; set; }
        public List<int> IdsCategoriasECommerce { get; set; }
        public string Titulo { get; set; }
        public string PalavrasChave { get; set; }
        public string DescricaoMetaTag { get; set; }
        public string Link { get; set; }
        public string Modelo { get; set; }
        public string Informacoes { get; set; }
        public string Especificacoes { get; set; }
        public bool? IntegraComECommerce { get; set; }
        public bool? PossuiVariacao { get; set; }
        public bool? BuscarAtualizacaoIntegrador { get; set; }
    }
}
