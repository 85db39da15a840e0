/*
 * Value held in the dictionary returned by ObterDicionarioUF: an int Codigo and a Nome.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class UfEstadoDto
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
    }
}
