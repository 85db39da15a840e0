/*
 * Returned by ObterCategoriaPorCodigoIdIderis. Id and Codigo are separate ints, and OidPlataforma
 * is a third int key.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class CategoriaECommerceDto
    {
        public int Id { get; set; }
        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public int OidPlataforma { get; set; }
    }
}
