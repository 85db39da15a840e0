/*
 * Base for log records, stamping the machine name and the platform id read from configuration when
 * constructed.
 */
using System;
using System.Configuration;

namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class LogBaseDto
    {
        public int Id { get; set; }

        public int OidPlataforma { get; set; }

        public string Objeto { get; set; }

        public string Codigo { get; set; }

        public string Operacao { get; set; }

        public string Estacao { get; set; }

        public string UsuarioWS { get; set; }

        public LogBaseDto()
        {
            Estacao = Environment.GetEnvironmentVariable("COMPUTERNAME");
            // A missing setting converts to 0, while a non-numeric one throws, so no log object
            // can then be constructed.
            OidPlataforma = Convert.ToInt32(ConfigurationManager.AppSettings["OidIntegradorIderis"]);
        }
    }
}
