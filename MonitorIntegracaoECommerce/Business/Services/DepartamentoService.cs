/*
 * Copies Ideris departments into the MU API page by page, writing each department as soon as its
 * page arrives. BuscarDepartamentos opens the day's log file, then calls ObterListaDepartamentos
 * with an offset that grows by 50. The loop stops when the offset passes the reported total, when
 * a page is empty or when the call fails. A failed fetch is logged rather than thrown, so
 * departments from earlier pages stay written. OnFinalizar is raised after the loop, whether it
 * ended normally or through the catch.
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
    public class DepartamentoService : BaseService, IDepartamentoService
    {
        private Logger _log;
        public event Action<PlataformaIntegradorECommerce> OnFinalizar;
        private readonly int _limitePagina = 50;

        public DepartamentoService(IMapper mapper, IMURepository muRepository, IIderisRepository iderisRepository)
            : base(mapper, muRepository, iderisRepository)
        {
        }

        /// <summary>
        /// Uses the same per-day file scheme as the category service, under LogDepartamento/.
        /// Disposing the previous logger releases its file before a new one is opened.
        /// </summary>
        private void ConfigurarLog()
        {
            var strDatePath = DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "_");

            _log?.Dispose();
            _log = new LoggerConfiguration()
                    .WriteTo.File(TextHelper.ObterCaminhoLogs() + "LogDepartamento/" + strDatePath + ".txt",
                        outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                        fileSizeLimitBytes: 1_073_741_824, shared: true)
                    .CreateLogger();
            SetLogger(_log);
        }

        public void BuscarDepartamentos()
        {
            ConfigurarLog();

            // With Total 70, offset 0 reads the first page; skip becomes 50, which is below 70,
            // and take becomes 100. Offset 50 then reads the rest; skip becomes 100, which is >=
            // 70, and the loop ends.
            int skip = 0;
            int take = skip + _limitePagina;

            LogInfo("");
            LogInfo("Iniciando integração departamentos API Ideris/MU");

            try
            {
                // obter lista de departamentos da API Ideris
                ResultadoOperacao<ResultadoOperacaoIderis<List<DepartamentoIderisDto>>> resultListaDepartamentos;
                while (true)
                {
                    resultListaDepartamentos = _iderisRepository.ObterListaDepartamentos(skip, GetLogger());
                    if (resultListaDepartamentos.Status == StatusOperacao.SUCESSO && resultListaDepartamentos.Resultado.ObjetoRetorno.Count > 0)
                    {
                        // No lookup is made first, so every run tries to write every department
                        // again.
                        resultListaDepartamentos.Resultado.ObjetoRetorno.ForEach(departamento =>
                        {
                            ResponseMuDto<DadosAdicionaisProdutoECommerceDto> resultMuGravarDepartamento = _muRepository.GravarDepartamentoProdutoECommerceApiMU(new DadosAdicionaisProdutoECommerceDto
                            {
                                Codigo = departamento.Id,
                                Descricao = departamento.Descricao,
                                OidPlataforma = _iderisRepository.ObterOidPlataforma()
                            });

                            // An error whose message contains "já cadastrada para" is treated as
                            // the department already existing and is logged as success. This
                            // depends on the exact wording the MU API returns.
                            if (resultMuGravarDepartamento.HasError && !resultMuGravarDepartamento.Error.UserMessage.Contains("já cadastrada para"))
                            {
                                LogError($"Departamento [{departamento.Id} - {departamento.Descricao}] integrado com ERRO: {resultMuGravarDepartamento.Error.UserMessage}.");
                            } 
                            else
                            {
                                LogInfo($"Departamento [{departamento.Id} - {departamento.Descricao}] integrado com SUCESSO.");
                            }
                        });

                        skip = take;
                        if (skip >= resultListaDepartamentos.Resultado.Total)
                        {
                            LogInfo("Concluída integração departamentos API Ideris/MU.");
                            LogInfo("");
                            break;
                        }

                        take = skip + _limitePagina;

                    } 
                    else
                    {
                        // Unlike the category service, a fetch error only ends paging. Departments
                        // already written are kept, and nothing is rolled back.
                        if (resultListaDepartamentos.Status == StatusOperacao.ERRO)
                        {
                            LogError($"Erro ao obter DEPARTAMENTOS API Ideris: [{resultListaDepartamentos.Erro?.Mensagem}].");
                        }

                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception thrown while writing a department ends the run at that item; the
                // departments written before it stay in MU.
                LogError("ERRO ao integrar DEPARTAMENTO Ideris => API MU: " + ex.Message + " | " + ex.InnerException?.Message + ".");
            }

            OnFinalizar(PlataformaIntegradorECommerce.Ideris);
        }
    }

}
