/*
 * Data holder for a platform id, a reference string and a nullable flag, with no logic.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class AlterarReferenciaPrincipalInputDto
    {
        public int OidPlataforma { get; set; }
        public string Referencia { get; set; }
        public bool? IntegradoSite { get; set; }
    }
}
