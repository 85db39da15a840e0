/*
 * Invoice data for one order: number, series, access key, DANFE link, XML, nullable issue date,
 * status and CFOP.
 */
using System;

namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class NotaFiscalIderisDto
    {
        public int IdPedido { get; set; }
        public string NumeroNota { get; set; }
        public string SerieNota { get; set; }
        public string ChaveNota { get; set; }
        public string UrlDanfe { get; set; }
        public string XmlNota { get; set; }
        public DateTime? DataEmissaoNota { get; set; }
        public int StatusId { get; set; }
        public string Cfop { get; set; }
    }
}
