/*
 * Reduced invoice: the order id plus the invoice number, series and key, with the same member
 * names as NotaFiscalIderisDto.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class NotaFiscalIderisSimplificadoDto
    {
        public int IdPedido { get; set; }
        public string NumeroNota { get; set; }
        public string SerieNota { get; set; }
        public string ChaveNota { get; set; }
    }
}
