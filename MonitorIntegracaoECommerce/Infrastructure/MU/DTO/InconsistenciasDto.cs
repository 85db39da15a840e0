/*
 * Describes one inconsistency as plain data: codes, type and module strings, user and release
 * messages, a color string and three booleans, with no logic.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class InconsistenciasDto
    {
        public bool Autorizado { get; set; }
        public string DescricaoTipo { get; set; }
        public string Codigo { get; set; }
        public string Cor { get; set; }
        public string MensagemLiberacao { get; set; }
        public string MensagemUsuario { get; set; }
        public string Modulo { get; set; }
        public bool MotivoObrigatorio { get; set; }
        public bool Resposta { get; set; }
        public string Tipo { get; set; }
    }
}
