/*
 * Builds an error entry pre-filled with the application name, the machine name, type ERROR, status
 * 88 and the local time of construction. One constructor also takes message, detail and source,
 * while the other leaves them null for the caller to set.
 */
using System;

namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class ElmahErrorDto
    {
        public string Aplicacao { get; set; }
        public string Servidor { get; set; }
        public string Tipo { get; set; }
        public string Origem { get; set; }
        public string Mensagem { get; set; }
        public string Detalhamento { get; set; }
        public string Usuario { get; set; }
        public int Status { get; set; }
        public DateTime ValorDataHora { get; set; }

        public ElmahErrorDto(string mensagem, string detalhamento, string origem)
        {
            Aplicacao = "MonitorIntegracaoECommerce";
            // Null when the COMPUTERNAME variable is not defined.
            Servidor = Environment.GetEnvironmentVariable("COMPUTERNAME");
            Tipo = "ERROR";
            Mensagem = mensagem;
            Detalhamento = detalhamento;
            Usuario = string.Empty;
            Origem = origem;
            Status = 88;//erro
            // Captured once at construction, in local time.
            ValorDataHora = DateTime.Now;
        }

        public ElmahErrorDto()
        {
            Aplicacao = "MonitorIntegracaoECommerce";
            Servidor = Environment.GetEnvironmentVariable("COMPUTERNAME");
            Tipo = "ERROR";
            Usuario = string.Empty;
            Status = 88;//erro
            ValorDataHora = DateTime.Now;
        }
    }
}
