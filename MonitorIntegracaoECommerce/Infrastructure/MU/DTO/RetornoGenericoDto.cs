/*
 * Holds a single Error string, which defaults to null when never assigned.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class RetornoGenericoDto
    {
        public string Error { get; set; }
    }
}
