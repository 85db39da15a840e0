/*
 * Synchronises the status of open e-commerce orders between `_muRepository` and
 * `_iderisRepository`, which stands for the integrator. `IntegrarSituacaoPedidos` is the only
 * public entry point. It opens a daily log file, loads the platform settings, the cancelled and
 * invoiced status parameters and the integrator's status list, resolves the two integrator status
 * ids, and then sends each open order to the test, invoiced or cancelled handler. These setup
 * steps fill fields that the handlers read later, so the handlers only work after that sequence
 * has run. Failures become `ExternalException`s, carrying context that is written into a shared
 * `MuLogErroSiteDto` and recorded through `GravarMuLogErroSite`. `OnFinalizar` is raised at the
 * end.
 */
using AutoMapper;
using MonitorIntegracaoECommerce.Business.Interfaces;
using MonitorIntegracaoECommerce.Enums;
using MonitorIntegracaoECommerce.Helpers;
using MonitorIntegracaoECommerce.Infrastructure.Ideris;
using MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO;
using MonitorIntegracaoECommerce.Infrastructure.MU;
using MonitorIntegracaoECommerce.Infrastructure.MU.DTO;
using MonitorIntegracaoECommerce.Infrastructure.MU.DTO.Geral;
using MonitorIntegracaoECommerce.Infrastructure.MU.DTO.Log;
using Serilog;
using Serilog.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace MonitorIntegracaoECommerce.Business.Services
{
    /// <summary>
    /// All run state lives in instance fields that each call to `IntegrarSituacaoPedidos`
    /// overwrites, so two runs sharing one instance would also share these fields.
    /// </summary>
    public class SituacaoPedidoService : BaseService, ISituacaoPedidoService
    {
        private IParametrizacaoService _parametrizacaoService;

        /// <summary>
        /// Set by `ObterConfiguracaoPlataforma`. Its `CancelaPedidoIntegrador` flag decides whether
        /// `TratarPedidoCancelado` does anything at all.
        /// </summary>
        private PlataformaECommerceDto _configuracaoPlataforma;
        /// <summary>
        /// Replaced by the values of the `STATUS_PEDIDO_CANCELADO` and `STATUS_PEDIDO_FATURADO`
        /// parameters. `Valor` holds the status name that is matched against the integrator list
        /// and written to log entries and control rows.
        /// </summary>
        private ParametrizacoesECommerceDto _statusPedidoCanceladoMU;
        private ParametrizacoesECommerceDto _statusPedidoFaturadoMU;

        /// <summary>
        /// Reloaded on every run. It maps status names to ids in
        /// `VerificarExistenciaStatusNoIntegrador` and maps the cancelled id back to its
        /// description in `TratarPedidoCancelado`.
        /// </summary>
        private IList<StatusPedidoIderisDto> _listaStatus;

        /// <summary>
        /// Read from the integrator repository at the start of each run. When false,
        /// `TratarPedidoCancelado` still closes control rows without pushing a status, while
        /// `TratarPedidoFaturado` neither pushes a status nor closes the control row.
        /// </summary>
        private bool _atualizarStatus;
        /// <summary>
        /// Reset to false for each invoiced order and possibly set by
        /// `TratarEnvioNotaFiscalIntegrador`. When true, `TratarPedidoFaturado` skips
        /// `AlterarSituacaoNoIntegrador`.
        /// </summary>
        private bool _atualizarSomenteMu;

        /// <summary>
        /// Ids of the integrator status entries whose descriptions match the configured cancelled
        /// and invoiced names. Both are resolved before any order is handled.
        /// </summary>
        private int _idStatusCanceladoIntegrador;
        private int _idStatusFaturadoIntegrador;

        /// <summary>
        /// Recreated by `ConfigurarLog` on every run. It is also passed straight to
        /// `GravarNotaFiscalECommerce`.
        /// </summary>
        private Logger _log;

        /// <summary>
        /// Parameter keys passed to `ObterParametrizacao` and, for error messages, to
        /// `ObterNomeParametroMU`.
        /// </summary>
        public const string STATUS_PEDIDO_CANCELADO = "STATUS_PEDIDO_CANCELADO";
        public const string STATUS_PEDIDO_FATURADO = "STATUS_PEDIDO_FATURADO";
        public const string NOVO_STATUS_PEDIDO_IMPORTADO = "NOVO_STATUS_PEDIDO_IMPORTADO";

        /// <summary>
        /// Raised once after the `try`/`catch` in `IntegrarSituacaoPedidos`, so it also follows a
        /// run that ended in a logged error.
        /// </summary>
        public event Action<PlataformaIntegradorECommerce> OnFinalizar;

        /// <summary>
        /// The two status parameters start as empty objects so they are not null before the run
        /// loads the real values.
        /// </summary>
        public SituacaoPedidoService(IMapper mapper, IMURepository muRepository, IIderisRepository iderisRepository, IParametrizacaoService muParametrizacaoService) : base(mapper, muRepository, iderisRepository)
        {
            _parametrizacaoService = muParametrizacaoService;

            _statusPedidoCanceladoMU = new ParametrizacoesECommerceDto();
            _statusPedidoFaturadoMU = new ParametrizacoesECommerceDto();


        }

        /// <summary>
        /// Creates one log file per day, named from the date in `dd/MM/yyyy` with the slashes
        /// replaced, which gives `dd_MM_yyyy.txt` under `LogSituacaoPedido`. The previous logger is
        /// disposed first so its file is released before a new logger is opened.
        /// </summary>
        private void ConfigurarLog()
        {
            var dataFormatada = DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "_");

            _log?.Dispose();
            // `shared: true` lets several processes write to the same file. The size limit is
            // 1,073,741,824 bytes, which is 1024³.
            _log = new Serilog.LoggerConfiguration()
                 .WriteTo.File(
                 $"{TextHelper.ObterCaminhoLogs()}LogSituacaoPedido/{dataFormatada}.txt", 
                 fileSizeLimitBytes: 1_073_741_824, 
                 outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                 shared: true
                 ).CreateLogger();

            // Registers the new logger with the base class before any `LogInfo` call of this run.
            SetLogger(_log);
        }
        /// <summary>
        /// The order of steps matters. Logging must be configured before anything is logged.
        /// Parameters and the status list must be loaded before
        /// `VerificarExistenciaStatusNoIntegrador` reads `_listaStatus` and `Valor`. The ids must
        /// be resolved before any order handler uses them.
        /// </summary>
        public void IntegrarSituacaoPedidos()
        {
            ConfigurarLog();

            // Re-read every run, so a configuration change applies from the next run on.
            _atualizarStatus = _iderisRepository.ObterAtualizarStatus();

            LogInfo("");
            LogInfo("Iniciando Integração de Status de Pedidos API " + _iderisRepository.ObterNomePlataformaIntegracao() + "/MU.");

            // Shared by all setup steps. Each step rewrites `Codigo`, `Operacao` or `ComandoErro`
            // before throwing, so the record saved in the `catch` blocks describes the step that
            // failed.
            var mulogErro = new MuLogErroSiteDto
            {
                Codigo = "0",
                Operacao = OperacaoIntegracaoECommerce.VAL.ToString(),
                Objeto = ObjetoIntegracaoECommerce.STATUSPEDIDO.ToString(),
                ComandoErro = "IntegrarSituacaoPedidos"
            };

            try
            {
                ObterConfiguracaoPlataforma(mulogErro);

                ObterStatusPedidosCanceladosMU();

                ObterStatusPedidosFaturadosMU();

                ObterListaStatusIntegrador();

                // Throws `ExternalException` when the configured name is missing from the
                // integrator list. The run then stops before any order is touched.
                _idStatusCanceladoIntegrador = VerificarExistenciaStatusNoIntegrador(_statusPedidoCanceladoMU.Valor, STATUS_PEDIDO_CANCELADO, mulogErro);

                _idStatusFaturadoIntegrador = VerificarExistenciaStatusNoIntegrador(_statusPedidoFaturadoMU.Valor, STATUS_PEDIDO_FATURADO, mulogErro);

                // Only orders of this integrator's platform oid are requested.
                var response = _muRepository.ObterPedidosNaoEncerrados(new FiltroMuDto { 
                    OidPlataforma = _iderisRepository.ObterOidPlataforma()
                });

                IList<PedidosNaoEncerradosDto> pedidos = null;

                if (!response.HasError)
                {
                    pedidos = response.Data;
                }
                else
                {
                    mulogErro.Codigo = "0";
                    mulogErro.Operacao = OperacaoIntegracaoECommerce.VAL.ToString();

                    // Turns the repository error into an `ExternalException`, which the matching
                    // `catch` below logs and records.
                    throw new ExternalException(response.Error.UserMessage);
                }

                // A null or empty result only produces log lines. No handler runs.
                if(pedidos == null || pedidos.Count() == 0)
                {
                    LogInfo("Não existem pedidos para integrar status na API " + _iderisRepository.ObterNomePlataformaIntegracao());
                    LogInfo("Processo de atualização de status finalizado.");
                } 
                else
                {
                    // Errors for individual orders are caught inside this call, so only failures
                    // outside the order loop reach the `catch` blocks here.
                    TratarPedidosImportadosNaoEncerrados(pedidos);

                    LogInfo("");
                    LogInfo("Processo de atualização de status finalizado.");
                }
                
            }
            catch (BadRequestException ex)
            {
                // `BadRequestException` and `ExternalException` are handled the same way: the
                // message is logged unchanged and stored in `MensagemErro` of the shared record
                // before it is saved.
                LogError(ex.Message);

                mulogErro.MensagemErro = ex.Message;

                _muRepository.GravarMuLogErroSite(mulogErro);
            }
            catch (ExternalException ex)
            {
                LogError(ex.Message);

                mulogErro.MensagemErro = ex.Message;

                _muRepository.GravarMuLogErroSite(mulogErro);
            }
            catch(Exception ex)
            {
                // Any other exception gets a prefix with the platform name in the file log, but
                // the saved record keeps only the raw message.
                LogError("Erro Ao Integrar Situação Pedidos API " + _iderisRepository.ObterNomePlataformaIntegracao() + ": " + ex.Message);

                mulogErro.MensagemErro = ex.Message;

                _muRepository.GravarMuLogErroSite(mulogErro);
            }

            OnFinalizar(_iderisRepository.ObterPlataformaIntegracao());
        }

        /// <summary>
        /// Wraps any failure of the settings call in an `ExternalException` that names the
        /// platform, and sets `ComandoErro` so the saved record points to this step.
        /// </summary>
        private void ObterConfiguracaoPlataforma(MuLogErroSiteDto muLogErro)
        {
            LogInfo("Obtendo configurações da plataforma [" + _iderisRepository.ObterNomePlataformaIntegracao() + "].");

            try
            {
                _configuracaoPlataforma = _parametrizacaoService.ObterConfiguracaoPlataformaIderis(false);
            }
            catch (Exception ex)
            {
                muLogErro.Codigo = "0";
                muLogErro.Operacao = OperacaoIntegracaoECommerce.VAL.ToString();
                muLogErro.ComandoErro = "Obter Configuração Plataforma";
                throw new ExternalException("Não foi possível obter configuração da plataforma [" + _iderisRepository.ObterNomePlataformaIntegracao() + "]: " + ex.Message);
            }

            LogInfo("Configurações da plataforma [" + _iderisRepository.ObterNomePlataformaIntegracao() + "] obtidas com sucesso.");
        }

        /// <summary>
        /// A null parameter aborts the run. A parameter whose `Valor` is null gets through here but
        /// then fails the match in `VerificarExistenciaStatusNoIntegrador`.
        /// </summary>
        private void ObterStatusPedidosCanceladosMU()
        {
            LogInfo("Obtendo status de pedidos cancelados MU");

            var parametroStatusPedidoCancelado = _parametrizacaoService.ObterParametrizacao(STATUS_PEDIDO_CANCELADO);

            if (parametroStatusPedidoCancelado != null)
            {
                _statusPedidoCanceladoMU = parametroStatusPedidoCancelado;
            }
            else
            {
                throw new ExternalException("Não foi possível obter parâmetro do status de pedidos cancelados. Verifique o LOG pelo objeto 'PARAMETRO' para verificar os erros.");
            }

            LogInfo("Status de pedidos cancelados MU obtido com sucesso.");
        }

        /// <summary>
        /// Same rule as for the cancelled status: a missing parameter aborts the run with an
        /// `ExternalException`.
        /// </summary>
        private void ObterStatusPedidosFaturadosMU()
        {
            LogInfo("Obtendo status de pedidos faturados MU");

            var parametroStatusPedidoFaturado = _parametrizacaoService.ObterParametrizacao(STATUS_PEDIDO_FATURADO);
            if (parametroStatusPedidoFaturado != null)
            {
                _statusPedidoFaturadoMU = parametroStatusPedidoFaturado;
            }
            else
            {
                throw new ExternalException("Não foi possível obter parâmetro do status de pedidos faturados. Verifique o LOG pelo objeto 'PARAMETRO' para verificar os erros.");
            }

            
            LogInfo("Status de pedidos faturados MU obtido com sucesso.");
        }

        /// <summary>
        /// A null or empty list throws a plain `Exception`. The `catch` rethrows it unchanged, so
        /// it reaches the generic handler in `IntegrarSituacaoPedidos`.
        /// </summary>
        private void ObterListaStatusIntegrador()
        {
            LogInfo("Buscando lista de status " + _iderisRepository.ObterNomePlataformaIntegracao());

            try
            {
                _listaStatus = _parametrizacaoService.ObterListaStatusIntegradorIderis(false);

                if (_listaStatus == null || _listaStatus.Count == 0)
                {
                    throw new Exception("Não foram encontrados registros de Status | API " + _iderisRepository.ObterNomePlataformaIntegracao());
                }
            }
            catch (Exception)
            {
                throw;
            }

            LogInfo("Lista de status " + _iderisRepository.ObterNomePlataformaIntegracao() + " obtida com sucesso.");
        }

        /// <summary>
        /// Returns the integrator id of the status whose description matches `nomeStatus`, or
        /// throws `ExternalException` naming the parameter when none matches.
        /// </summary>
        private int VerificarExistenciaStatusNoIntegrador(string nomeStatus, string nomeInternoParametro, MuLogErroSiteDto muLogErro)
        {
            LogInfo("Verificando a existência do status '" + nomeStatus + "' no integrador " + _iderisRepository.ObterNomePlataformaIntegracao());

            int id = 0;
            bool existe = false;

            // The match ignores case and surrounding spaces, so a configured "  Cancelado "
            // matches the description "CANCELADO". The first match wins if there are duplicates. A
            // null `nomeStatus` becomes null and never equals a trimmed description, so it always
            // ends in the exception.
            var status = _listaStatus.Where(s => s.Description.Trim().ToUpper() == nomeStatus?.Trim().ToUpper()).FirstOrDefault();

            if (status != null)
            {
                existe = true;
                id = status.Id;
            }

            if (!existe)
            {
                // Only used to build the error message with the parameter's display name.
                var nomeParametro = _parametrizacaoService.ObterNomeParametroMU(nomeInternoParametro);
                muLogErro.Codigo = "0";
                muLogErro.Operacao = OperacaoIntegracaoECommerce.VAL.ToString();

                throw new ExternalException("O valor '" + nomeStatus + "' configurado no parâmetro '" + nomeParametro + "' não existe no cadastro de status do integrador.");
            }
            else
            {
                LogInfo("Verificação concluída. Status '" + nomeStatus + "' existe no integrador " + _iderisRepository.ObterNomePlataformaIntegracao());
            }

            return id;
        }

        /// <summary>
        /// Handles each open order in isolation. A failure is caught per order, and the loop moves
        /// on to the next one.
        /// </summary>
        private void TratarPedidosImportadosNaoEncerrados(IList<PedidosNaoEncerradosDto> pedidos)
        {
            LogInfo("");
            LogInfo("Iniciando tratamento de status dos pedidos importados");

            // One record is reused for every order. Only `Codigo` is set again per order.
            // `Operacao`, `ComandoErro` and `MensagemErro` keep whatever a handler last wrote into
            // them.
            var mulogErro = new MuLogErroSiteDto
            {
                Objeto = ObjetoIntegracaoECommerce.STATUSPEDIDO.ToString(),
                Estacao = Environment.GetEnvironmentVariable("COMPUTERNAME"),
                Operacao = OperacaoIntegracaoECommerce.VAL.ToString(),
                Codigo = "0"
            };

            foreach (var pedido in pedidos)
            {
                try
                {
                    // Uses the e-commerce order number as the record code, or "0" when it is
                    // empty.
                    mulogErro.Codigo = pedido != null && !string.IsNullOrEmpty(pedido.NumeroPedidoECommerce) ? pedido.NumeroPedidoECommerce : "0";

                    // The test marker is checked first, so a test order is closed whatever its
                    // `SitVen`. An order whose `SitVen` is neither the invoiced nor the cancelled
                    // enum value, compared as the integer's string form, is skipped without a log
                    // line.
                    if (pedido.NumeroPedidoECommerce.Contains("TESTE#"))
                    {
                        LogInfo($"Tratando pedido Teste: {pedido.NumeroPedido}");

                        TratarPedidoTeste(pedido, mulogErro);
                    }
                    else if (pedido.SitVen == ((int)SituacaoVenda.Faturado).ToString())
                    {
                        LogInfo($"Tratando pedido faturado: {pedido.NumeroPedido}");

                        TratarPedidoFaturado(pedido, mulogErro);
                    }
                    else if (pedido.SitVen == ((int)SituacaoVenda.Cancelado).ToString())
                    {
                        LogInfo($"Tratando pedido cancelado: {pedido.NumeroPedido}");

                        TratarPedidoCancelado(pedido, mulogErro);
                    }
                }
                catch (BadRequestException ex)
                {
                    LogError(ex.Message);

                    mulogErro.MensagemErro = ex.Message;

                    _muRepository.GravarMuLogErroSite(mulogErro);
                }
                catch (ExternalException ex)
                {
                    LogError(ex.Message);

                    mulogErro.MensagemErro = ex.Message;

                    _muRepository.GravarMuLogErroSite(mulogErro);
                }
                catch (Exception ex)
                {
                    LogError("Erro Ao Integrar Pedido [" + pedido.NumeroPedidoECommerce + "] da API " + _iderisRepository.ObterNomePlataformaIntegracao() + ": " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Closes a test order without calling the integrator. It writes a log entry with status
        /// "Pedido Teste" and then closes the control row with "Teste encerrado".
        /// </summary>
        private void TratarPedidoTeste(PedidosNaoEncerradosDto teste, MuLogErroSiteDto muLogErro)
        {
            GravarMuLogPedidoSite(teste, muLogErro, "Pedido Teste", OperacaoIntegracaoECommerce.A);

            LogInfo("");
            LogInfo($"Status pedido atualizado com sucesso ! PedidoERP : {teste.NumeroPedido} | PedidoECommerce: {teste.NumeroPedidoECommerce}");


            // `DataEncerramento` comes from the database clock, not from the local machine.
            var controlePedido = new AtualizarControleIntegracaoPedidoDto
            {
                OidPlataforma = _iderisRepository.ObterOidPlataforma(),
                NumeroPedidoERP = teste.NumeroPedido,
                NumeroPedidoIntegrador = teste.NumeroPedidoECommerce,
                StatusPedidoIntegrador = "Teste encerrado",
                DataEncerramento = _muRepository.ObterDataHoraBancoDeDados().Data
            };

            _muRepository.AtualizarControleIntegracaoPedidoECommerce(controlePedido);

            LogInfo("");
            LogInfo($"Pedido atualizado com sucesso na tabela PEDIDO_ECOMMERCE ! PedidoERP : {teste.NumeroPedido} | PedidoECommerce: {teste.NumeroPedidoECommerce}");
        }

        /// <summary>
        /// Runs only when the platform is set to cancel orders in the integrator. Otherwise the
        /// order is left untouched. The order is fetched from the integrator first, because its
        /// current status and id drive the update.
        /// </summary>
        private void TratarPedidoCancelado(PedidosNaoEncerradosDto cancelado, MuLogErroSiteDto mulogErro)
        {
            if (_configuracaoPlataforma.CancelaPedidoIntegrador)
            {
                var pedidoIntegrador = new PedidoDetalhadoIderisDto();

                try
                {
                    pedidoIntegrador = _iderisRepository.ObterPedidoPorCodigoECommerce(cancelado.NumeroPedidoECommerce).Resultado.ObjetoRetorno;

                    if (_atualizarStatus)
                    {
                        // `First()` finds a match because `_idStatusCanceladoIntegrador` was taken
                        // from this same list earlier in the run.
                        var status = _listaStatus.Where(x => x.Id == _idStatusCanceladoIntegrador).First().Description;

                        // This comparison is exact and case-sensitive, unlike the trimmed,
                        // upper-case match used to resolve the id.
                        if (pedidoIntegrador.statusDescription != status)
                        {
                            var atualizarStatusPedido = new AtualizarStatusPedidoIderisDto();

                            // Both `statusId` and `strId` carry the cancelled status id. `orderId`
                            // is the id of the order just fetched from the integrator.
                            atualizarStatusPedido.statusId = _idStatusCanceladoIntegrador;
                            atualizarStatusPedido.orderId = pedidoIntegrador.Id;
                            atualizarStatusPedido.strId = _idStatusCanceladoIntegrador.ToString();

                            try
                            {

                                LogInfo($"Atualizando o status do pedido PedidoERP : [{cancelado.NumeroPedido}] | PedidoECommerce: [{cancelado.NumeroPedidoECommerce}] no integrador");

                                _iderisRepository.AtualizarStatusPedidoECommerce(atualizarStatusPedido);

                                LogInfo("");
                                LogInfo($"Status pedido atualizado com sucesso ! PedidoERP : {cancelado.NumeroPedido} | PedidoECommerce: {cancelado.NumeroPedidoECommerce}");

                                // The status is pushed first, then logged with operation `A`, then
                                // the control row is closed. A failure at either later step leaves
                                // the control row open.
                                GravarMuLogPedidoSite(cancelado, mulogErro, _statusPedidoCanceladoMU.Valor, OperacaoIntegracaoECommerce.A);

                                EncerrarControlePedidoCancelado(cancelado, mulogErro);

                                LogInfo("");
                                LogInfo($"Controle Integração do pedido atualizado com sucesso na tabela PEDIDO_ECOMMERCE ! PedidoERP : {cancelado.NumeroPedido} | PedidoECommerce: {cancelado.NumeroPedidoECommerce}");
                            }
                            catch (BadRequestException ex)
                            {
                                // Re-thrown as `ExternalException`. That is not a
                                // `BadRequestException`, so it lands in the outer `catch
                                // (Exception)`, which appends the order number and sets `Operacao`
                                // to FAT.
                                throw new ExternalException($"Erro ao atualizar status do pedido [ERP: {cancelado.NumeroPedido}] [ECommerce: {cancelado.NumeroPedidoECommerce}]");
                            }

                        }
                        else
                        {
                            // The integrator already shows the cancelled status, so the row is
                            // only closed and logged with operation `CAN`.
                            EncerrarControlePedidoCancelado(cancelado, mulogErro);

                            GravarMuLogPedidoSite(cancelado, mulogErro, _statusPedidoCanceladoMU.Valor, OperacaoIntegracaoECommerce.CAN);

                            LogInfo("");
                        }
                    }
                    else
                    {
                        LogInfo("");
                        
                        EncerrarControlePedidoCancelado(cancelado, mulogErro);

                        GravarMuLogPedidoSite(cancelado, mulogErro, _statusPedidoCanceladoMU.Valor, OperacaoIntegracaoECommerce.CAN);

                        LogInfo("Processo configurado para não atualizar status no integrador " + _iderisRepository.ObterNomePlataformaIntegracao() + " ou já se encontra atualizado.");
                    }
                    
                }
                catch (BadRequestException ex) //Pedido não existe no ideris.
                {
                    // This branch handles a `BadRequestException` from the order fetch. It saves
                    // its own record and does not rethrow, so the control row is not closed here.
                    LogInfo($"Pedido de número ERP : [{cancelado.NumeroPedido}] e número ECommerce [{cancelado.NumeroPedidoECommerce}] não foi encontrado no integrador [{_iderisRepository.ObterNomePlataformaIntegracao()}].");

                    // This is a fresh record, not the shared one, so `Codigo` and `ComandoErro`
                    // are not filled.
                    var logErro = new MuLogErroSiteDto 
                    { 
                        Objeto = ObjetoIntegracaoECommerce.STATUSPEDIDO.ToString(), 
                        Estacao = Environment.GetEnvironmentVariable("COMPUTERNAME") 
                    };

                    logErro.Operacao = OperacaoIntegracaoECommerce.FAT.ToString();
                    logErro.MensagemErro = " Pedido: " + cancelado.NumeroPedidoECommerce + ".";
                    
                    _muRepository.GravarMuLogErroSite(logErro);
                }
                catch(Exception ex)
                {
                    // Marks the shared record as FAT and rethrows with the order number, so the
                    // loop in `TratarPedidosImportadosNaoEncerrados` saves it.
                    mulogErro.Operacao = OperacaoIntegracaoECommerce.FAT.ToString();
                    throw new ExternalException(ex.Message + " Pedido: " + cancelado.NumeroPedidoECommerce + ".");
                }
                
            }
            
        }

        /// <summary>
        /// Closes the cancelled order's control row with the cancelled status name and the database
        /// time. On a repository error it stores the call string in `ComandoErro` and throws.
        /// </summary>
        private void EncerrarControlePedidoCancelado(PedidosNaoEncerradosDto cancelado, MuLogErroSiteDto mulogErro)
        {
            var controlePedido = new AtualizarControleIntegracaoPedidoDto
            {
                OidPlataforma = _iderisRepository.ObterOidPlataforma(),
                NumeroPedidoERP = cancelado.NumeroPedido,
                NumeroPedidoIntegrador = cancelado.NumeroPedidoECommerce,
                StatusPedidoIntegrador = _statusPedidoCanceladoMU.Valor,
                DataEncerramento = _muRepository.ObterDataHoraBancoDeDados().Data
            };

            var response = _muRepository.AtualizarControleIntegracaoPedidoECommerce(controlePedido);

            if (response.HasError)
            {
                mulogErro.ComandoErro = response.StringChamadaApi;
                throw new ExternalException(response.Error.UserMessage);
            }
        }

        /// <summary>
        /// The steps run in this order: fetch the invoices, send any that are pending, push the
        /// invoiced status when allowed, write the log entry, then close the control row. For
        /// example, with 2 of 3 items invoiced no status is pushed and the row stays open, but
        /// invoices are still sent and the log entry is still written. With 3 of 3 items and
        /// `_atualizarStatus` true, the status is pushed and the row is closed.
        /// </summary>
        private void TratarPedidoFaturado(PedidosNaoEncerradosDto faturado, MuLogErroSiteDto muLogErro)
        {
            var notasPedido = ObterNotasFiscaisDoPedido(faturado, OperacaoIntegracaoECommerce.FAT);

            // Must be reset before `TratarEnvioNotaFiscalIntegrador`, which may set it. Without
            // the reset, the previous order's value would carry over.
            _atualizarSomenteMu = false;

            if (notasPedido.Count > 0)
            {
                TratarEnvioNotaFiscalIntegrador(faturado, notasPedido, muLogErro);
            }

            if(_atualizarStatus)
            {
                LogInfo($"Verificando se todos os itens do pedido ERP [{faturado.NumeroPedido}] foram faturados");

                LogInfo($"Itens faturados: [{faturado.ItensFaturados}] | Total de itens: [{faturado.Itens}]");

                // `>=` also counts an order as complete when more items are reported as invoiced
                // than it has.
                if (faturado.ItensFaturados >= faturado.Itens)
                {
                    LogInfo($"Todos os itens do pedido ERP [{faturado.NumeroPedido}] estão faturados");

                    try
                    {
                        if (!_atualizarSomenteMu)
                        {
                            AlterarSituacaoNoIntegrador(faturado);

                            LogInfo($"Status pedido ERP[{faturado.NumeroPedido}] atualizado para {_statusPedidoFaturadoMU.Valor} com sucesso !");
                        }
                        else
                        {
                            LogInfo($"Status do pedido no integrador já foi atualizado. Atualizando somente informações na PRODUTO_ECOMMERCE MU.");
                        }
                    }
                    
                    catch (BadRequestException ex)
                    {
                        muLogErro.Operacao = OperacaoIntegracaoECommerce.FAT.ToString();
                        muLogErro.ComandoErro = "Atualizar status pedido no integrador";

                        throw new ExternalException(ex.Message + " Pedido: " + faturado.NumeroPedidoECommerce + ".");
                    }
                    catch (Exception ex)
                    {
                        muLogErro.Operacao = OperacaoIntegracaoECommerce.FAT.ToString();
                        muLogErro.ComandoErro = "Atualizar status pedido no integrador";

                        throw new ExternalException(ex.Message + " Pedido: " + faturado.NumeroPedidoECommerce + ".");
                    }

                }
                else
                {
                    LogInfo($"Nem todos os itens do pedido ERP [{faturado.NumeroPedido}] estão faturados");
                }
            }

            // Written whether or not all items are invoiced, and whatever `_atualizarStatus` is.
            GravarMuLogPedidoSite(faturado, muLogErro, _statusPedidoFaturadoMU.Valor.ToString(), OperacaoIntegracaoECommerce.A);

            // The control row is closed only when all items are invoiced and status updates are
            // enabled. Otherwise the order stays among the open ones.
            if (faturado.ItensFaturados >= faturado.Itens)
            {
                if (_atualizarStatus)
                {
                    LogInfo($"Atualizando registro da tabela PEDIDO_ECOMMERCE para o pedido [{faturado.NumeroPedido}].");

                    var controlePedido = new AtualizarControleIntegracaoPedidoDto
                    {
                        OidPlataforma = _iderisRepository.ObterOidPlataforma(),
                        NumeroPedidoERP = faturado.NumeroPedido,
                        NumeroPedidoIntegrador = faturado.NumeroPedidoECommerce,
                        StatusPedidoIntegrador = _statusPedidoFaturadoMU.Valor,
                        DataEncerramento = _muRepository.ObterDataHoraBancoDeDados().Data
                    };

                    var response = _muRepository.AtualizarControleIntegracaoPedidoECommerce(controlePedido);

                    // The loop's `catch` later replaces `MensagemErro` with the exception message,
                    // which adds the order number.
                    if (response.HasError)
                    {
                        muLogErro.Operacao = OperacaoIntegracaoECommerce.FAT.ToString();
                        muLogErro.ComandoErro = response.StringChamadaApi;
                        muLogErro.MensagemErro = response.Error.UserMessage;

                        throw new ExternalException(response.Error.UserMessage + " Pedido: " + faturado.NumeroPedidoECommerce + ".");
                    }

                    LogInfo($"Registro da tabela PEDIDO_ECOMMERCE para o pedido [{faturado.NumeroPedido}] atualizado com sucesso.");
                }
            }
            else
            {
                LogInfo($"Nem todos os itens do pedido ERP [{faturado.NumeroPedido}] estão faturados");
            }
        }

        /// <summary>
        /// Unlike the cancelled path, this does not fetch the order. It uses the stored
        /// `IdPedidoECommerce`, and `Convert.ToInt32` throws if that value cannot be converted to
        /// `Int32`.
        /// </summary>
        private void AlterarSituacaoNoIntegrador(PedidosNaoEncerradosDto faturado)
        {
            var atualizarStatusPedido = new AtualizarStatusPedidoIderisDto
            {
                orderId = Convert.ToInt32(faturado.IdPedidoECommerce),
                statusId = _idStatusFaturadoIntegrador,
                strId = _idStatusFaturadoIntegrador.ToString()
            };


            LogInfo($"Atualizando Status pedido ERP[{faturado.NumeroPedido}] para {_statusPedidoFaturadoMU.Valor} no integrador");

            _iderisRepository.AtualizarStatusPedidoECommerce(atualizarStatusPedido);
        }

        /// <summary>
        /// Records the operation and status text for one order. On a repository error it fills the
        /// shared record with the operation, call string and message, then throws.
        /// </summary>
        private void GravarMuLogPedidoSite(PedidosNaoEncerradosDto pedido, MuLogErroSiteDto muLogErro, string status, OperacaoIntegracaoECommerce operacao)
        {
            var muLogPedidoSite = new MuLogIntegracaoPedidoDto()
            {
                NumeroPedidoIntegrador = pedido.NumeroPedidoECommerce,
                NumeroPedidoERP = pedido.NumeroPedido,
                Operacao = operacao.ToString(),
                Status = status
            };

            var response = _muRepository.GravarMuLogPedidoSite(muLogPedidoSite);

            if (response.HasError)
            {
                muLogErro.Operacao = operacao.ToString();
                muLogErro.ComandoErro = response.StringChamadaApi;
                muLogErro.MensagemErro = response.Error.UserMessage;

                throw new ExternalException("Não foi possível gravar MuLogPedidoSite do pedido NumeroPedidoIntegrador: " + pedido.NumeroPedidoECommerce + " | " + $"NumeroPedidoERP: {pedido.NumeroPedido}. Erro: {response.Error.UserMessage}");

            }
        }

        /// <summary>
        /// Returns the invoices the repository holds for this order on this platform. A repository
        /// error throws `ExternalException` before `Data` is read.
        /// </summary>
        private IList<NotasPedidoECommerceDto> ObterNotasFiscaisDoPedido(PedidosNaoEncerradosDto pedido, OperacaoIntegracaoECommerce operacao)
        {
            LogInfo($"Buscando notas fiscais referentes ao pedido ERP: [{pedido.NumeroPedido}] na API MU.");

            var filtro = new FiltroControleIntegracaoPedidoECommerceDto
            {
                OidPlataforma = _iderisRepository.ObterOidPlataforma(),
                NumeroPedidoIntegrador = pedido.NumeroPedidoECommerce,
                NumeroPedidoErp = pedido.NumeroPedido
            };

            var response = _muRepository.ObterNotasVendaPedidoECommerce(filtro);

            if (response.HasError)
            {
                throw new ExternalException(response.Error.UserMessage);
            }

            if (response.Data.Count > 0)
            {
                LogInfo($"Notas fiscais referentes ao pedido ERP: [{pedido.NumeroPedido}] obtidas com sucesso.");
            }
            else
            {
                LogInfo($"Pedido ERP: [{pedido.NumeroPedido}] não possui notas a serem integradas.");
            }

            return response.Data;
        }

        /// <summary>
        /// For each invoice, this fills in a missing marketplace from the integrator and decides
        /// whether the invoice is already present in the integrator. It then sends the invoice if
        /// needed and records a control row. Any failure aborts the remaining invoices of the
        /// order.
        /// </summary>
        private void TratarEnvioNotaFiscalIntegrador(PedidosNaoEncerradosDto pedido, IList<NotasPedidoECommerceDto> notasPedido, MuLogErroSiteDto muLogErro)
        {
            LogInfo("Verificando se as notas fiscais do pedido devem ser enviadas ao Integrador [" + _iderisRepository.ObterNomePlataformaIntegracao() + "]");

            // A 1-based counter used only in log text, for example "nota 2 de 3".
            int numNota = 1;

            LogInfo($"Iniciando envio das notas fiscais do pedido ERP : [{pedido.NumeroPedido}]");
            
            foreach (var nota in notasPedido)
            {
                bool notaJaIntegrada = false;

                // Writing the integrator's marketplace name into `pedido` means later invoices of
                // the same order skip this lookup when that name is not empty.
                if (string.IsNullOrEmpty(pedido.MarketPlace))
                {
                    LogInfo("Pedido sem MarketPlace informado.");
                    LogInfo("Buscando pedido na API " + _iderisRepository.ObterNomePlataformaIntegracao() + ": [Id:" + pedido.IdPedidoECommerce + "] | [Numero: " + pedido.NumeroPedidoECommerce + "].");

                    PedidoDetalhadoIderisDto pedidoIderis = null;

                    try
                    {
                        pedidoIderis = _iderisRepository.ObterPedidoPorCodigoECommerce(pedido.NumeroPedidoECommerce).Resultado.ObjetoRetorno;
                    }
                    catch (BadRequestException ex)
                    {
                        // The shared record is labelled as a CON operation before the lookup
                        // failure is rethrown with the order number.
                        muLogErro.Operacao = OperacaoIntegracaoECommerce.CON.ToString();
                        muLogErro.ComandoErro = "ObterPedidoPorCodigoECommerce";
                        muLogErro.MensagemErro = ex.Message;

                        throw new ExternalException(ex.Message + " Pedido: " + pedido.NumeroPedidoECommerce + ".");
                    }

                    if (pedidoIderis != null)
                    {
                        pedido.MarketPlace = pedidoIderis.marketplaceName;
                    }
                    else
                    {
                        muLogErro.Operacao = OperacaoIntegracaoECommerce.CON.ToString();
                        muLogErro.ComandoErro = "ObterPedidoPorCodigoECommerce";

                        throw new ExternalException("Pedido não encontrado no integrador " + _iderisRepository.ObterNomePlataformaIntegracao() + ". Pedido: " + pedido.NumeroPedidoECommerce + ".");
                    }

                    LogInfo("Comparando status do pedido na tabela PEDIDO_ECOMMERCE e no Integrador: [Status Pedido_Ecommerce: " + pedido.StatusECommerce.ToUpper().Trim() 
                        + "] | [Status Integrador: " + pedidoIderis.statusDescription.ToUpper().Trim() + "]");

                    // True when the integrator status differs from the stored `StatusECommerce`
                    // after trimming and upper-casing. For example, "Faturado" and " FATURADO"
                    // count as equal, which gives false. When true, `TratarPedidoFaturado` does
                    // not push the status.
                    _atualizarSomenteMu = pedidoIderis.statusDescription.ToUpper().Trim() != pedido.StatusECommerce.ToUpper().Trim();

                    LogInfo("Verificando Marketplace para envio de nota: [" + pedidoIderis.marketplaceName + "] | [" + pedido.MarketPlace + "]");

                }

                // Three names must match exactly, including case, and the fourth rule accepts any
                // name containing the given prefix. Any other marketplace skips the check and the
                // send; see the `else` branch.
                if (pedido.MarketPlace == "Mercado Livre" || 
                    pedido.MarketPlace == "Magazine Luiza" || 
                    pedido.MarketPlace == "MadeiraMadeira" || 
                    pedido.MarketPlace.Contains("B2W -"))
                {
                    LogInfo("MarketPlace: " + pedido.MarketPlace);

                    try
                    {
                        LogInfo("Verificando se a nota: " + nota.NumeroNota + " | série: " + nota.Serie + " | ChaveAcesso: " + nota.ChaveDeAcessoNFe + ", já foi enviada ao integrador " + _iderisRepository.ObterNomePlataformaIntegracao() + ".");
                        // The integrator returns one invoice for the order id. Its `ChaveNota` is
                        // compared with this invoice's access key.
                        var retornoNota = _iderisRepository.ObterNotaFiscalPorIdPedido(pedido.IdPedidoECommerce, GetLogger());

                        // Only a successful reply carrying the same key marks the invoice as
                        // already sent.
                        if (retornoNota.Status == StatusOperacao.SUCESSO)
                        {
                            if (retornoNota?.Resultado?.ObjetoRetorno?.ChaveNota == nota.ChaveDeAcessoNFe)
                            {
                                LogInfo("Nota: " + nota.NumeroNota + " | série: " + nota.Serie + " | ChaveAcesso: " + nota.ChaveDeAcessoNFe + ", JÁ ENVIADA ao integrador " + _iderisRepository.ObterNomePlataformaIntegracao() + ".");
                                notaJaIntegrada = true;
                            }
                        }

                        if (!notaJaIntegrada)
                        {
                            // A successful reply with no result means nothing has been sent yet.
                            // Every other non-matching reply, including a successful one holding a
                            // different key, is logged as an error. In all these cases the invoice
                            // is still sent below.
                            if (retornoNota.Status == StatusOperacao.SUCESSO && retornoNota.Resultado == null)
                            {
                                LogInfo("Nota: " + nota.NumeroNota + " | série: " + nota.Serie + " | ChaveAcesso: " + nota.ChaveDeAcessoNFe + ", AINDA NÃO FOI ENVIADA ao integrador " + _iderisRepository.ObterNomePlataformaIntegracao() + ".");
                            }
                            else
                            {
                                LogError($"Erro ao consultar nota na API Ideris: " + retornoNota?.Erro?.Mensagem);
                            }
                        }
                    }
                    catch (BadRequestException ex)
                    {
                        // A failed check is only logged. `notaJaIntegrada` stays false, so the
                        // invoice is sent without verification.
                        LogError("Erro ao verificar existência da nota fiscal [" + nota.ChaveDeAcessoNFe + "] no integrador [" + _iderisRepository.ObterNomePlataformaIntegracao() + "]");
                        LogInfo("O processo de integração da nota, seguirá sem a verificação da existencia da nota fiscal [" + nota.ChaveDeAcessoNFe + "] no integrador [" + _iderisRepository.ObterNomePlataformaIntegracao() + "]");
                    }
                }
                else
                {
                    // For marketplaces outside the list the invoice is not sent, but its control
                    // row is still recorded below.
                    notaJaIntegrada = true;
                }


                // This `try` covers both the send and the control-row write, so a failure in
                // either ends the order's processing.
                try
                {
                    if (!notaJaIntegrada)
                    {
                        LogInfo($"Enviando nota {numNota} de {notasPedido.Count()} para o Integrador [{_iderisRepository.ObterNomePlataformaIntegracao()}]");
                        EnviarNotaParaIntegrador(pedido, nota);
                    }
                    else
                    {
                        LogInfo("Nota já enviada:");
                        LogInfo("Nota: " + nota.ChaveDeAcessoNFe + " | Pedido: " + pedido.NumeroPedidoECommerce);
                        LogInfo("-/-/-/-/-/-/-/-/-");
                    }

                    LogInfo($"Gravando controle Integração sobre o envio da Nota Fiscal {numNota} de chave [{nota.ChaveDeAcessoNFe}] de {notasPedido.Count()} referente ao pedido ID [{pedido.IdPedidoECommerce}] no Integrador [{_iderisRepository.ObterNomePlataformaIntegracao()}]");

                    // The control row is keyed by the ERP order number, the invoice's
                    // `NumeroOrdem` and the platform oid.
                    var notaFiscalPedido = new ControleIntegracaoNotaFiscalPedidoDto
                    {
                        NumeroPedidoErp = pedido.NumeroPedido,
                        NumOrd = nota.NumeroOrdem,
                        OidPlataforma = _iderisRepository.ObterOidPlataforma()
                    };

                    var response = _muRepository.GerarControleIntegracaoNotaFiscalPedidoECommerce(notaFiscalPedido);

                    if (response.HasError)
                    {
                        var msgErro = response.Error.UserMessage;

                        // A duplicate control row is recognised only by this exact message text. A
                        // row that already exists is treated as success, so rerunning an order
                        // does not fail here.
                        if (!msgErro.Contains("Controle Integração da Nota Fiscal do Pedido já cadastrado para Número Pedido"))
                        {

                            LogInfo($"Falha ao gravar controle Integração sobre o envio da Nota Fiscal {numNota} de chave [{nota.ChaveDeAcessoNFe}] de {notasPedido.Count()} referente ao pedido ID [{pedido.IdPedidoECommerce}] no Integrador [{_iderisRepository.ObterNomePlataformaIntegracao()}]");

                            muLogErro.Operacao = OperacaoIntegracaoECommerce.FAT.ToString();
                            muLogErro.ComandoErro = response.StringChamadaApi;
                            
                            throw new ExternalException(msgErro + " Pedido: " + pedido.NumeroPedidoECommerce + ".");
                        }
                        else
                        {
                            LogInfo(msgErro);

                            LogInfo($"O processo de atualização da situação do pedido prosseguirá.");
                        }
                    }
                    else
                    {
                        LogInfo($"Gravado controle Integração sobre o envio da Nota Fiscal {numNota} de chave [{nota.ChaveDeAcessoNFe}] de {notasPedido.Count()} referente ao pedido ID [{pedido.IdPedidoECommerce}] no Integrador [{_iderisRepository.ObterNomePlataformaIntegracao()}] com sucesso !");
                    }
                }
                catch (Exception ex)
                {
                    muLogErro.Operacao = OperacaoIntegracaoECommerce.FAT.ToString();
                    muLogErro.ComandoErro = "EnviarNotaParaIntegrador";

                    throw new ExternalException(ex.Message + " Pedido: " + pedido.NumeroPedidoECommerce + ".");
                }

                // Reached only when the send and the control write both succeed. An exception
                // leaves the loop, and the remaining invoices wait for a later run.
                numNota++;
            }
        }

        /// <summary>
        /// Maps one stored invoice onto the integrator's invoice DTO, with the fixed `StatusId`
        /// from the code and an empty `Cfop`, and sends it. The full XML is written to the file log
        /// before sending.
        /// </summary>
        private void EnviarNotaParaIntegrador(PedidosNaoEncerradosDto pedido, NotasPedidoECommerceDto nota)
        {
            var notaFiscal = new NotaFiscalIderisDto
            {
                IdPedido = Convert.ToInt32(pedido.IdPedidoECommerce),
                NumeroNota = nota.NumeroNota,
                ChaveNota = nota.ChaveDeAcessoNFe,
                SerieNota = nota.Serie,
                UrlDanfe = nota.URLSefaz,
                XmlNota = nota.XMLNF,
                DataEmissaoNota = nota.DataHoraEmissao,
                StatusId = 1021,
                Cfop = string.Empty
            };

            LogInfo($"Preparando para envio de nota {notaFiscal.ChaveNota} do pedido {notaFiscal.IdPedido} | UrlDanfe: {nota.URLSefaz}.");

            LogInfo("");
            LogInfo("XML Nota: " + notaFiscal.XmlNota);
            LogInfo("");

            try
            {
                // The order id is converted to `Int32` again for the call, and the run's logger is
                // passed along.
                _iderisRepository.GravarNotaFiscalECommerce(Convert.ToInt32(pedido.IdPedidoECommerce), notaFiscal, _log);
            }
            catch(Exception ex)
            {
                LogError("Erro ao gravar nota: " + ex.Message);
                // Rethrown after logging. The caller's `catch` then adds the order number and
                // labels the record with this send step.
                throw ex;
            }

            LogInfo($"Nota {notaFiscal.ChaveNota} do pedido {notaFiscal.IdPedido} enviada para o integrador {_iderisRepository.ObterNomePlataformaIntegracao()}.");
        }
    }
}
