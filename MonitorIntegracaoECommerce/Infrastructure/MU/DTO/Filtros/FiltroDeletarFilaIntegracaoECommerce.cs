/*
 * Holds a single int id, named in lowercase.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO.Filtros
{
    public class FiltroDeletarFilaIntegracaoECommerce
    {
        public int id { get; set; }
    }
}
