/*
 * Imports product brands from the Ideris API into MU. BuscarMarcas opens a fresh daily log file
 * and requests brands from Ideris by offset. It saves each brand in MU with the platform's oid and
 * advances the offset by _limitePagina. It stops when the offset reaches the total reported by
 * Ideris, when a request fails or when a page comes back empty. Errors are only logged, and
 * OnFinalizar is raised at the end.
 */
using AutoMapper;
using MonitorIntegracaoECommerce.Business.Interfaces;
using MonitorIntegracaoECommerce.Enums;
using MonitorIntegracaoECommerce.Helpers;
using MonitorIntegracaoECommerce.Infrastructure.Ideris;
using MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO;
using MonitorIntegracaoECommerce.Infrastructure.MU;
using MonitorIntegracaoECommerce.Infrastructure.MU.DTO;
using Serilog;
using Serilog.Core;
using System;
using System.Collections.Generic;

namespace MonitorIntegracaoECommerce.Business.Services
{
    public class MarcaService : BaseService, IMarcaService
    {
        /// <summary>
        /// This is the step added to the offset after each page.
        /// </summary>
        private readonly int _limitePagina = 50;

        private Logger _log;

        public event Action<PlataformaIntegradorECommerce> OnFinalizar;

        public MarcaService(IMapper mapper, IMURepository muRepository, IIderisRepository iderisRepository) : base(mapper, muRepository, iderisRepository)
        { }

        private void ConfigurarLog()
        {
            var dataLog = DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "_");

            _log?.Dispose();
            _log = new LoggerConfiguration()
                .WriteTo.File($"{TextHelper.ObterCaminhoLogs()}LogMarca/{dataLog}.txt",
                               outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                               shared: true)
                .CreateLogger();

            SetLogger(_log);
        }

        public void BuscarMarcas()
        {
            ConfigurarLog();

            // pagina is the offset sent to Ideris and limite is the next offset; both advance
            // together by _limitePagina.
            int pagina = 0;
            int limite = pagina + _limitePagina;

            LogInfo("");
            LogInfo("Iniciando integração marcas API Ideris/MU");

            try
            {
                ResultadoOperacao<ResultadoOperacaoIderis<List<MarcaIderisDto>>> resultOp;
                
                while (true)
                {
                    resultOp = _iderisRepository.ObterListaMarcas(pagina, GetLogger());
                    // A failed request and an empty list both leave the loop through the break
                    // below.
                    if (resultOp.Status == StatusOperacao.SUCESSO && resultOp.Resultado.ObjetoRetorno.Count > 0)
                    {
                        resultOp.Resultado.ObjetoRetorno.ForEach(marca =>
                        {
                            var result = _muRepository.GravarMarcaProdutoECommerceApiMU(new DadosAdicionaisProdutoECommerceDto()
                            {
                                Codigo = marca.Id,
                                Descricao = marca.Descricao,
                                OidPlataforma = _iderisRepository.ObterOidPlataforma()
                            });

                            // A save error whose message contains "já cadastrada para" is treated
                            // as success and logged as integrated; any other error is logged and
                            // the brand is skipped.
                            if (result.HasError && !result.Error.UserMessage.Contains("já cadastrada para"))
                            {
                                LogError($"Marca [{marca.Id} - {marca.Descricao}] integrada com ERRO: {result.Error.UserMessage}.");
                                // This exits only the current lambda call; ForEach continues with
                                // the next brand.
                                return;
                            }

                            LogInfo($"Marca [{marca.Id} - {marca.Descricao}] integrada com SUCESSO.");
                        });

                        pagina = limite;
                        // Example: with Total 120 the offsets requested are 0, 50 and 100; after
                        // the third page pagina becomes 150, which is at least 120, so the loop
                        // ends.
                        if (pagina >= resultOp.Resultado.Total)
                        {
                            LogInfo("Concluída integração marcas API Ideris/MU.");
                            LogInfo("");
                            break;
                        }

                        limite = pagina + _limitePagina;

                        continue;
                    }
                    break;
                }

                // Reports the request failure that ended the loop; an empty list with success
                // status ends the loop silently.
                if (resultOp.Status == StatusOperacao.ERRO)
                {
                    LogError($"Erro ao obter MARCAS API Ideris: [{resultOp.Erro?.Mensagem}].");
                }
            }
            catch (Exception ex)
            {
                // An exception from either repository stops the whole import, including the
                // remaining brands on the current page.
                LogError($"ERRO ao integrar MARCA Ideris => API MU: {ex.Message} | {ex.InnerException?.Message}.");
            }

            // Raised alike after success, after a request failure or after a caught exception.
            OnFinalizar(PlataformaIntegradorECommerce.Ideris);
        }
    }
}
