/*
 * Ideris category with its id, description and a nullable parent category id.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class CategoriaIderisDto
    {
        public int Id { get; set; }
        public string Descricao { get; set; }
        public int? IdCategoriaPai { get; set; }
    }
}
