/*
 * Result of ObterVersaoApi: VersaoAplicacao and VersaoDll, both strings.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class VersaoMuApiDto
    {
        public string VersaoAplicacao { get; set; }
        public string VersaoDll { get; set; }
    }
}
