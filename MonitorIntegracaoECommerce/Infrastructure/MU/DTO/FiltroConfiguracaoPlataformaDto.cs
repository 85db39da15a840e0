/*
 * Filter combining a platform id, a string integrator code and an integer ERP id.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class FiltroConfiguracaoPlataformaDto
    {
        public int OidPlataforma { get; set; }
        public string CodigoMercadoIntegrador { get; set; }
        public int IdMercadoERP { get; set; }
    }
}
