/*
 * Ideris brand with its id and description.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class MarcaIderisDto
    {
        public int Id { get; set; }
        public string Descricao { get; set; }
    }
}
