/*
 * Error log record adding message, failing command and platform JSON to the base log fields.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class MuLogErroSiteDto : LogBaseDto
    {
        public string MensagemErro { get; set; }
        public string ComandoErro { get; set; }
        public string JsonPlataformaIntegracao { get; set; }
    }
}
