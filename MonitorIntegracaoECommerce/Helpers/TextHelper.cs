/*
 * Static helpers for the log folder path, accent stripping and date checks.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace MonitorIntegracaoECommerce.Helpers
{
    public static class TextHelper
    {
        /// <summary>
        /// Reads logsPath from app settings, or an empty string when it is missing, and adds a
        /// trailing separator if needed. Creates the folder if it does not exist.
        /// </summary>
        public static string ObterCaminhoLogs()
        {
            var caminhoLogs = ConfigurationManager.AppSettings["logsPath"] ?? string.Empty;
            caminhoLogs = caminhoLogs.EndsWith("/") || caminhoLogs.EndsWith("\\") ? caminhoLogs : caminhoLogs + Path.DirectorySeparatorChar;

            if (!Directory.Exists(caminhoLogs))
            {
                Directory.CreateDirectory(caminhoLogs);
            }

            return caminhoLogs;
        }

        public static string RemoverAcentos(string texto)
        {
            // FormD splits accented letters into a base letter plus marks; the marks are dropped
            // and the text is recomposed, so "ação" becomes "acao". A null input throws.
            var textoDecomposto = texto.Normalize(NormalizationForm.FormD);
            var semAcentos = textoDecomposto.Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray();

            return new string(semAcentos).Normalize(NormalizationForm.FormC);
        }

        public static bool VerificarDataValida(string data)
        {
            // Parses with the current culture, so whether a string counts as valid depends on the
            // machine's settings.
            return DateTime.TryParse(data, out _);
        }
    }
}
