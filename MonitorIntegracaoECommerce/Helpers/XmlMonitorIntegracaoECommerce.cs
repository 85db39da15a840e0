/*
 * Keeps the scheduling state for each integration in one XML file: each Integracao element, keyed
 * by its Nome attribute, holds Habilitado, Tempo, UltimaExecucao, UltimaExecucaoComSucesso and
 * UUID. Check runs at startup, creating the file with an empty root if it is absent and
 * backfilling one element per integration type. The getters then read Habilitado, Tempo and the
 * last-run values, and the Update methods rewrite single attributes. Every read or write reloads
 * the whole file inside the static thisLock, and writers save the full document back. SetLogger
 * must be called first, because every error path logs through _logger.
 */
using MonitorIntegracaoECommerce.Enums;
using Serilog;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace MonitorIntegracaoECommerce.Helpers
{
    public class XmlMonitorIntegracaoECommerce
    {
        /// <summary>
        /// Resolved once, when the type is first used, from the appSettings key xmlFolderPath;
        /// changing that setting later has no effect until the process restarts.
        /// </summary>
        static readonly string xmlPath = CarregarCaminhoXML();
        /// <summary>
        /// Shared by all readers and writers so that one thread's load-modify-save cannot
        /// interleave with another's; it covers only this process.
        /// </summary>
        static object thisLock = new object();
        // Arquivo bloqueado por outro processo: novas tentativas com intervalo; corrompido ou vazio: o erro sobe depois delas.
        const int MaximoTentativas = 5;
        const int IntervaloTentativasMs = 1000;
        private static ILogger _logger;
        /// <summary>
        /// New elements get their attributes in this order, and VerifyAndUpdate uses the same list
        /// to find which attributes an older element lacks.
        /// </summary>
        private static readonly List<string> CamposXML = new() { "Nome", "Habilitado", "Tempo", "UltimaExecucao", "UltimaExecucaoComSucesso", "UUID" };

        public static void SetLogger(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// A separator is appended only when missing: with xmlFolderPath "d:\dados" the result is
        /// "d:\dados\MonitorIntegracaoECommerce.xml", and with no setting the file goes in the
        /// folder c:\MonitorIntegracaoECommerce\xml.
        /// </summary>
        public static string CarregarCaminhoXML()
        {
            var xmlFolderPath = ConfigurationManager.AppSettings["xmlFolderPath"];
            xmlFolderPath = string.IsNullOrWhiteSpace(xmlFolderPath) ? @"c:\MonitorIntegracaoECommerce\xml" : xmlFolderPath;
            xmlFolderPath = xmlFolderPath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? xmlFolderPath : $@"{xmlFolderPath}{Path.DirectorySeparatorChar}";
            return $@"{xmlFolderPath}MonitorIntegracaoECommerce.xml";
        }

        /// <summary>
        /// Creates the folder if needed and writes a document holding only the root element;
        /// opening the writer on an existing path replaces its contents.
        /// </summary>
        public static void Create()
        {
            var xmlFolderPath = ConfigurationManager.AppSettings["xmlFolderPath"];
            xmlFolderPath = !string.IsNullOrWhiteSpace(xmlFolderPath) ? xmlFolderPath : @"c:\MonitorIntegracaoECommerce\xml\";

            if (!Directory.Exists(xmlFolderPath))
            {
                Directory.CreateDirectory(xmlFolderPath);
            }
            var writer = new XmlTextWriter(xmlPath, null);
            writer.WriteStartDocument();
            writer.Formatting = Formatting.Indented;
            writer.WriteStartElement("MonitorIntegracaoECommerce");
            writer.WriteFullEndElement();
            writer.Close();
        }

        public static void Check()
        {
            if (!File.Exists(xmlPath))
            {
                Create();
            }

            // Loading once before the loop makes an empty or corrupted file fail here, with the
            // load error, before any entry is touched.
            CarregarArquivoXml();

            // One entry per integration type, all on the Ideris platform; each call reloads the
            // file and saves it whenever it changes anything.
            VerifyAndUpdate(TipoIntegracao.Categoria);
            VerifyAndUpdate(TipoIntegracao.Departamento);
            VerifyAndUpdate(TipoIntegracao.Marca);
            VerifyAndUpdate(TipoIntegracao.Produto);
            VerifyAndUpdate(TipoIntegracao.Pedido);
            VerifyAndUpdate(TipoIntegracao.Estoque);
            VerifyAndUpdate(TipoIntegracao.SituacaoPedido);
            VerifyAndUpdate(TipoIntegracao.EntregasConfirmadasExpedicao);
            VerifyAndUpdate(TipoIntegracao.EntregasConfirmadasIntegrador);
            _logger.Information($"Arquivo XML verificado com sucesso.");
        }

        private static void VerifyAndUpdate(TipoIntegracao tipoIntegracao)
        {
            // The key joins the type and platform names, so TipoIntegracao.Produto gives
            // "Produto[Ideris]"; the getters and Update methods must be called with this same
            // string.
            var tipoIntegrador = tipoIntegracao.ToString() + string.Format("[{0}]", PlataformaIntegradorECommerce.Ideris);
            if (!File.Exists(xmlPath))
            {
                Create();
            }

            try
            {
                var defaultTimeValue = ConfigurationManager.AppSettings["defaultTime"];
                // Tempo for new entries comes from the appSettings key defaultTime, or 5000 when
                // it is absent; a non-numeric value makes int.Parse throw, and the catch below
                // reports it.
                var defaultTime = !string.IsNullOrWhiteSpace(defaultTimeValue) ? int.Parse(defaultTimeValue) : 5000;

                lock (thisLock)
                {
                    var integracoes = CarregarArquivoXml();
                    // SingleOrDefault throws when two elements share the name, so a duplicated
                    // entry stops Check with the wrapped error instead of using one of them.
                    var jobExistente = integracoes.Elements().SingleOrDefault(x => x.Attribute("Nome") != null && x.Attribute("Nome").Value.Equals(tipoIntegrador));

                    if (jobExistente == null)
                    {
                        // AddIntegration reloads the file itself and runs inside this same lock,
                        // so the new element is appended to the current contents.
                        AddIntegration(tipoIntegrador, defaultTime);
                    }
                    else
                    {
                        // Only missing attributes are added, with their defaults; existing values,
                        // including a Habilitado set to 1 in the file, are kept.
                        CamposXML.ForEach(atributo =>
                        {
                            if (jobExistente.Attribute(atributo) == null)
                            {
                                jobExistente.Add(new XAttribute(atributo, ObterValorDefaultCampo(atributo, tipoIntegrador, defaultTime)));
                            }
                        });
                        integracoes.Save(xmlPath);
                    }
                }
            }
            catch (Exception ex)
            {
                var erro = $"[{tipoIntegrador}] - Erro ao verificar e atualizar arquivo XML: {ex.Message}";
                _logger.Error(erro);
                // The new exception carries the message text, which names the integration key that
                // failed.
                throw new Exception(erro);
            }
        }

        private static void AddIntegration(string nome, int tempo)
        {
            if (!File.Exists(xmlPath))
            {
                Create();
            }

            var integracao = new XElement("Integracao");
            // A new entry starts with Habilitado "0", the given Tempo and empty timestamps and
            // UUID, so IsToBeExecuted reports false until the file is edited.
            CamposXML.ForEach(atributo => integracao.Add(new XAttribute(atributo, ObterValorDefaultCampo(atributo, nome, tempo))));

            var integracoes = CarregarArquivoXml();
            integracoes.Add(integracao);

            integracoes.Save(xmlPath);
        }

        /// <summary>
        /// Every reader and writer goes through this, so each call sees the file as it is on disk
        /// at that moment, including edits made outside the program.
        /// </summary>
        private static XElement CarregarArquivoXml()
        {
            try
            {
                return XElement.Load(xmlPath);
            }
            catch (Exception ex)
            {
                var erro = $"Erro ao carregar arquivo de configuração das threads (XML): {ex.Message}. Verifique se o arquivo não está vazio ou corrompido.";
                _logger.Error(erro);
                throw new Exception(erro, ex.InnerException);
            }
        }

        /// <summary>
        /// Only Nome, Habilitado and Tempo get real defaults; the timestamp and UUID fields start
        /// as empty strings, which the getters map to MinValue, null and Guid.Empty.
        /// </summary>
        private static string ObterValorDefaultCampo(string campo, string nome, int tempo)
        {
            switch (campo)
            {
                case "Nome":
                    return nome;
                case "Habilitado":
                    return "0"; //false
                case "Tempo":
                    return tempo.ToString();
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns 0 when no element has this name or the element lacks Tempo, and throws when
        /// Tempo is not numeric. Unlike the getters below it does not retry, so a file locked by
        /// another process fails at once.
        /// </summary>
        public static int GetMilliseconds(string nome)
        {
            if (!File.Exists(xmlPath))
            {
                Create();
            }

            try
            {
                lock (thisLock)
                {
                    var tempoValue = CarregarArquivoXml().Elements().FirstOrDefault(x => x.Attribute("Nome")?.Value.Equals(nome) == true)?.Attribute("Tempo");
                    return tempoValue == null ? 0 : int.Parse(tempoValue.Value);
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"[{nome}] - Erro ao obter intervalo de execução da thread: [{ex.Message}]");
                throw ex;
            }
        }

        /// <summary>
        /// True only when Habilitado is exactly "1"; any other text, such as "0" or "true", counts
        /// as disabled.
        /// </summary>
        public static bool IsToBeExecuted(string nome)
        {
            if (!File.Exists(xmlPath))
            {
                Create();
            }

            try
            {
                lock (thisLock)
                {
                    var habilitado = CarregarArquivoXml().Elements().FirstOrDefault(x => x.Attribute("Nome")?.Value.Equals(nome) == true)?.Attribute("Habilitado");
                    return habilitado.Value.Equals("1");
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"[{nome}] - Erro ao verificar se a thread está habilitada para execução: [{ex.Message}]");
                throw ex;
            }
        }

        /// <summary>
        /// Returns DateTime.MinValue when UltimaExecucao is empty or absent. DateTime.Parse uses
        /// the current culture and also reads the XML date format that UpdateLastExecution stores.
        /// </summary>
        public static DateTime GetLastExecution(string nome)
        {
            if (!File.Exists(xmlPath))
            {
                Create();
            }

            var tentativas = 0;
            while (true)
            {
                try
                {
                    lock (thisLock)
                    {
                        var ultimaExecucaoValue = CarregarArquivoXml().Elements().FirstOrDefault(x => x.Attribute("Nome")?.Value.Equals(nome) == true)?.Attribute("UltimaExecucao");
                        return string.IsNullOrEmpty(ultimaExecucaoValue?.Value) ? DateTime.MinValue : DateTime.Parse(ultimaExecucaoValue.Value);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error($"[{nome}] - Erro ao obter ultima execução: [{ex.Message}]");
                    // With MaximoTentativas 5, failures one to four each sleep 1000 ms and the
                    // fifth rethrows the original exception, so a caller waits about four seconds
                    // before seeing it.
                    if (++tentativas >= MaximoTentativas) throw;
                    Thread.Sleep(IntervaloTentativasMs);
                }
            }
        }

        public static Guid GetUuid(string nome)
        {
            if (!File.Exists(xmlPath))
            {
                Create();
            }

            var tentativas = 0;
            while (true)
            {
                try
                {
                    lock (thisLock)
                    {
                        var uuidValue = CarregarArquivoXml().Elements().FirstOrDefault(x => x.Attribute("Nome")?.Value.Equals(nome) == true)?.Attribute("UUID");
                        // UpdateUuid stores the Guid's standard text form, which Guid.Parse reads
                        // back; an empty value means no UUID yet and gives Guid.Empty.
                        return string.IsNullOrEmpty(uuidValue?.Value) ? Guid.Empty : Guid.Parse(uuidValue.Value);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error($"[{nome}] - Erro ao obter ultima UUID: [{ex.Message}]");
                    if (++tentativas >= MaximoTentativas) throw;
                    Thread.Sleep(IntervaloTentativasMs);
                }
            }
        }

        /// <summary>
        /// Returns null when the value is empty or absent, as it is on a fresh entry.
        /// </summary>
        public static DateTime? GetLastSuccessfulExecution(string nome)
        {
            if (!File.Exists(xmlPath))
            {
                Create();
            }

            var tentativas = 0;
            while (true)
            {
                try
                {
                    lock (thisLock)
                    {
                        var ultimaExecucaoComsucesso = CarregarArquivoXml().Elements().FirstOrDefault(x => x.Attribute("Nome")?.Value.Equals(nome) == true)?.Attribute("UltimaExecucaoComSucesso");

                        if (string.IsNullOrEmpty(ultimaExecucaoComsucesso?.Value))
                        {
                            return null;
                        }

                        // The exact pattern matches what UpdateLastSuccessfulExecution writes. The
                        // culture comes from the appSettings key defaultCulture; if that key is
                        // missing, the CultureInfo constructor throws and the call goes through
                        // the retry loop.
                        if (!DateTime.TryParseExact(ultimaExecucaoComsucesso.Value, "yyyy-MM-dd HH:mm:ss.fff", new CultureInfo(ConfigurationManager.AppSettings["defaultCulture"]), DateTimeStyles.None, out DateTime result))
                        {
                            // Fallback for values in another form, such as ones typed by hand,
                            // parsed with the current culture.
                            if (!DateTime.TryParse(ultimaExecucaoComsucesso.Value, out result))
                            {
                                _logger.Error($"[{nome}] - Erro na conversao da data [{ultimaExecucaoComsucesso.Value}]");
                            }
                        }

                        return result;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error($"[{nome}] - Erro ao obter ultima execução com sucesso: [{ex.Message}]");
                    if (++tentativas >= MaximoTentativas) throw;
                    Thread.Sleep(IntervaloTentativasMs);
                }
            }
        }

        /// <summary>
        /// If the name is not found or the attribute is missing, the null-conditional chain changes
        /// nothing, but the file is still saved and the call counts as done.
        /// </summary>
        public static void UpdateLastExecution(string nome, DateTime ultimaExecucao)
        {
            var saved = false;
            if (!File.Exists(xmlPath))
            {
                Create();
            }

            var tentativas = 0;
            // saved is set only after Save returns, so a failure at load or at save repeats the
            // whole load-modify-save.
            while (!saved)
            {
                try
                {
                    lock (thisLock)
                    {
                        var integracoes = CarregarArquivoXml();
                        // SetValue with a DateTime writes the XML date-time format rather than the
                        // culture's format, so DateTime.Parse in GetLastExecution can read it
                        // back.
                        integracoes.Elements().FirstOrDefault(x => x.Attribute("Nome")?.Value.Equals(nome) == true)?.Attribute("UltimaExecucao")?.SetValue(ultimaExecucao);
                        integracoes.Save(xmlPath);

                        saved = true;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error($"[{nome}] - Erro ao atualizar ultima execução: [{ex.Message}]");
                    if (++tentativas >= MaximoTentativas) throw;
                    Thread.Sleep(IntervaloTentativasMs);
                }
            }
        }

        public static void UpdateUuid(string nome, Guid guid)
        {
            var saved = false;
            if (!File.Exists(xmlPath))
            {
                Create();
            }

            var tentativas = 0;
            while (!saved)
            {
                try
                {
                    lock (thisLock)
                    {
                        var integracoes = CarregarArquivoXml();
                        integracoes.Elements().FirstOrDefault(x => x.Attribute("Nome")?.Value.Equals(nome) == true)?.Attribute("UUID")?.SetValue(guid);
                        integracoes.Save(xmlPath);

                        saved = true;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error($"[{nome}] - Erro ao atualizar UUID: [{ex.Message}]");
                    if (++tentativas >= MaximoTentativas) throw;
                    Thread.Sleep(IntervaloTentativasMs);
                }
            }
        }

        public static void UpdateLastSuccessfulExecution(string nome, DateTime ultimaExecucaoComSucesso)
        {
            var saved = false;
            if (!File.Exists(xmlPath))
            {
                Create();
            }

            var tentativas = 0;
            while (!saved)
            {
                try
                {
                    lock (thisLock)
                    {
                        var integracoes = CarregarArquivoXml();
                        // Writing this fixed pattern keeps the stored value in step with the
                        // TryParseExact in GetLastSuccessfulExecution.
                        integracoes.Elements().FirstOrDefault(x => x.Attribute("Nome")?.Value.Equals(nome) == true)?.Attribute("UltimaExecucaoComSucesso")?.SetValue(ultimaExecucaoComSucesso.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                        integracoes.Save(xmlPath);

                        saved = true;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error($"[{nome}] - Erro ao atualizar ultima execução com sucesso: [{ex.Message}]");
                    if (++tentativas >= MaximoTentativas) throw;
                    Thread.Sleep(IntervaloTentativasMs);
                }
            }
        }
    }
}
