/*
 * Shared filter for several reads, including paged ones. Every field is nullable, and
 * DataAtualizacao is a string rather than a DateTime, so the caller chooses its format.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class FiltroMuDto
    {
        public int? OidPlataforma { get; set; }
        public string ObjetoIntegracao { get; set; }
        public string DataAtualizacao { get; set; }
        public bool? ConsiderarDataUltimaAtualizacaoEstoque { get; set; }
        public int? NumeroPagina { get; set; }
        public int? TamanhoPagina { get; set; }
    }
}
