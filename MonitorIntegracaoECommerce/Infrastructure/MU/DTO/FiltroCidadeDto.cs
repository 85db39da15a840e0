/*
 * Filter pairing the integer CodigoEstado with a NomeCidade string.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class FiltroCidadeDto
    {
        public int CodigoEstado { get; set; }
        public string NomeCidade { get; set; }
    }
}
