/*
 * Filter pairing an integer Codigo with a platform id; both default to 0.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class FiltroCategoriaDto
    {
        public int Codigo { get; set; }
        public int OidPlataforma { get; set; }
    }
}
