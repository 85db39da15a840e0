/*
 * ObterCidadesPorEstado returns an array of these; CodigoEstado holds each city's state code.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class CidadeDto
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public int CodigoEstado { get; set; }
    }
}
