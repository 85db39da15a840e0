/*
 * Ideris department with its id and description.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class DepartamentoIderisDto
    {
        public int Id { get; set; }
        public string Descricao { get; set; }
    }
}
