/*
 * Copies delivery confirmations from the integrator platform into the ERP. Each run opens a daily
 * log file, then loads the database clock, the platform configuration, three status parameters and
 * the integrator's status list, and fetches the ERP orders that are invoiced but not yet
 * delivered. For each non-test order it looks the order up on the integrator; if its status
 * description matches the configured delivered status, it registers delivery for each of that
 * order's undelivered invoices in the ERP. The steps pass data through instance fields filled in a
 * fixed order. One MuLogErroSiteDto is filled in by the helpers and saved by the caller's catch
 * blocks.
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
using System.Linq;
using System.Runtime.InteropServices;

namespace MonitorIntegracaoECommerce.Business.Services
{
    /// <summary>
    /// Run state lives in instance fields that each call to IntegrarEntregasIntegradorParaErp
    /// overwrites, so one instance must not run two integrations at the same time.
    /// </summary>
    public class EntregasIntegradorService : BaseService, IEntregasIntegradorService
    {
        /// <summary>
        /// Raised after the run's try/catch with the platform from the integrator repository, so it
        /// fires after success and after caught errors.
        /// </summary>
        public event Action<PlataformaIntegradorECommerce> OnFinalizar;

        private IParametrizacaoService _parametrizacaoService;

        /// <summary>
        /// Status descriptions read from the parametrization service at the start of each run;
        /// later steps compare them by trimmed, upper-cased text.
        /// </summary>
        private string _statusPedidoCancelado;
        private string _statusPedidoEntregue;
        private string _statusPedidoFaturado;
        /// <summary>
        /// Id of the integrator status whose description matches the delivered parameter. Computing
        /// it also checks that the status exists, and throws if it does not.
        /// </summary>
        private int _idStatusPedidosEntregues;
        private bool _atualizarStatus;

        /// <summary>
        /// The integrator order being processed; it is replaced for each ERP order in the loop.
        /// </summary>
        private PedidoDetalhadoIderisDto _pedido;
        private IList<StatusPedidoIderisDto> _listaStatus;
        private IList<PedidoECommerceFaturadoNaoEntregueDto> _pedidosParaIntegracao;
        private IList<NotasNaoEntreguesPedidoECommerceDto> _notasParaIntegracao;
        private PlataformaECommerceDto _configuracaoPlataforma;
        private Logger _log;
        /// <summary>
        /// Database clock read at the start of the run. It is the delivery date used when the
        /// integrator order has no delivered date.
        /// </summary>
        private DateTime _dataHoraBD;

        /// <summary>
        /// Keys passed to the parametrization service, and also the internal names used to look up
        /// parameter display names for error messages.
        /// </summary>
        public const string STATUS_PEDIDO_CANCELADO = "STATUS_PEDIDO_CANCELADO";
        public const string STATUS_PEDIDO_FATURADO = "STATUS_PEDIDO_FATURADO";
        public const string STATUS_PEDIDO_ENTREGUE = "STATUS_PEDIDO_ENTREGUE";

        public EntregasIntegradorService(IMapper mapper, IMURepository muRepository, IParametrizacaoService muParametrizacaoService, IIderisRepository iderisRepository) : base(mapper, muRepository, iderisRepository)
        {
            _parametrizacaoService = muParametrizacaoService;
        }

        /// <summary>
        /// Builds a path under the log folder named after today's date, with slashes turned into
        /// underscores so it is a valid file name. It disposes the previous logger first, so a run
        /// on a new day writes to a new file. shared: true lets other writers append to the same
        /// file.
        /// </summary>
        private void ConfigurarLog()
        {
            var data = DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "_");
            var caminho = $"{TextHelper.ObterCaminhoLogs()}LogEntregasConfirmadasIntegrador/{data}.txt";
            _log?.Dispose();
            _log = new LoggerConfiguration()
                .WriteTo.File(caminho, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}", shared: true)
                .CreateLogger();
            // Hands the logger to the base class, so LogInfo, LogError and GetLogger all write to
            // this run's file.
            SetLogger(_log);
        }

        /// <summary>
        /// Entry point for one integration pass. Failures in the setup steps abort the whole pass.
        /// Failures for a single order are caught inside the loop, so the remaining orders still
        /// run, and the erro flag records that any order failed for the summary line.
        /// </summary>
        public void IntegrarEntregasIntegradorParaErp()
        {
            ConfigurarLog();

            var erro = false;
            _atualizarStatus = _iderisRepository.ObterAtualizarStatus();

            LogInfo("");
            LogInfo($"Iniciando Integração de Entregas API {_iderisRepository.ObterNomePlataformaIntegracao()}/MU.");
            LogInfo("");

            // Shared error record. Helpers set Codigo, Operacao and ComandoErro on it before
            // throwing, and the catch blocks add MensagemErro and save it. It is reused for every
            // order, so values set for one order stay on it until another step overwrites them.
            var muLogErro = new MuLogErroSiteDto()
            {
                Objeto = ObjetoIntegracaoECommerce.ENTREGAPEDIDO.ToString(),
                ComandoErro = "IntegrarEntregasIntegradorParaErp"
            };

            // The order of the setup calls matters: VerificarExistenciaStatusNoIntegrador reads
            // both _listaStatus and _statusPedidoEntregue, so those must already be loaded.
            try
            {
                //pegar data hora BD
                ObterDataHoraAtualBD(muLogErro);

                //pegar configuração dos ecommerce
                ObterConfiguracaoPlataforma(muLogErro);
                // Each parameter loader throws ExternalException when its parameter is missing,
                // which ends the run through the outer catch and saves the error record.
                ObterParametroStatusPedidoCancelado();
                ObterParametroStatusPedidoEntregue();
                ObterParametroStatusPedidoFaturado();
                ObterListaStatusIntegrador();
                _idStatusPedidosEntregues = VerificarExistenciaStatusNoIntegrador(_statusPedidoEntregue, STATUS_PEDIDO_ENTREGUE, muLogErro);

                // Throws ExternalException when the ERP query reports an error, so the loop below
                // never runs in that case.
                BuscarPedidosFaturadosNaoEntreguesERP(muLogErro);
                
                if (_pedidosParaIntegracao == null || _pedidosParaIntegracao.Count == 0)
                {
                    LogInfo($" Não existem pedidos faturados não entregues a serem integrados do ERP para a API {_iderisRepository.ObterNomePlataformaIntegracao()}");
                }
                else
                {
                    foreach (var pedidoNaoEntregue in _pedidosParaIntegracao)
                    {
                        // Orders whose integrator number contains the text TESTE# are skipped with
                        // no log entry. A null number throws NullReferenceException, which reaches
                        // the generic catch and is only written to the file log.
                        try
                        {
                            // Desconsiderar de pedidos de teste
                            if (!pedidoNaoEntregue.NumeroPedidoIntegrador.Contains("TESTE#"))
                            {
                                LogInfo("");
                                LogInfo($"Integrando pedido faturado não entregue [{pedidoNaoEntregue.NumeroPedidoIntegrador}]");
                                IntegrarPedidosNaoEntregues(pedidoNaoEntregue, muLogErro);
                                LogInfo($"Conluída a integração do pedido faturado não entregue [{pedidoNaoEntregue.NumeroPedidoIntegrador}]");
                                LogInfo("");
                            }
                        }
                        catch (BadRequestException ex)
                        {
                            // A BadRequestException is logged and also saved to the ERP error log
                            // with the message attached.
                            erro = true;
                            LogError(ex.Message);
                            muLogErro.MensagemErro = ex.Message;
                            _muRepository.GravarMuLogErroSite(muLogErro);
                        }
                        catch (ExternalException ex)
                        {
                            // Almost every failure from IntegrarPedidosNaoEntregues arrives here,
                            // because that method wraps any exception in an ExternalException.
                            // That record carries the order number as Codigo and IMP as Operacao.
                            erro = true;
                            LogError(ex.Message);
                            muLogErro.MensagemErro = ex.Message;
                            _muRepository.GravarMuLogErroSite(muLogErro);
                        }
                        catch (Exception e)
                        {
                            // Other exceptions go only to the file log. The ERP error record is
                            // not saved, but the run is still reported as failed.
                            erro = true;
                            LogError(e.Message);
                        }
                    }
                }
                // Prints ERRO if at least one order failed, otherwise SUCESSO, including the case
                // where there were no orders.
                LogInfo($"Integração de Entregas {_iderisRepository.ObterNomePlataformaIntegracao()}/MU concluída com {(erro ? "ERRO" : "SUCESSO")}!");
            }
            catch (ExternalException ex)
            {
                // Setup failures raised as ExternalException, such as missing parameters, an
                // unknown status or a missing platform, are saved to the ERP error log.
                LogError(ex.Message);
                muLogErro.MensagemErro = ex.Message;
                _muRepository.GravarMuLogErroSite(muLogErro);
            }
            catch (Exception ex)
            {
                // Plain exceptions from setup go only to the file log. These come from the
                // platform-configuration API error and from an empty integrator status list.
                LogError(ex.Message);
            }

            // Runs after both catch blocks, so subscribers are notified even when the run failed.
            OnFinalizar(_iderisRepository.ObterPlataformaIntegracao());
        }

        #region MÉTODOS AUXILIARES

        /// <summary>
        /// Asks the ERP for invoiced but undelivered orders of this platform only, filtering by its
        /// oid. On an API error it marks the record as EXP with the API call text and throws the
        /// user message.
        /// </summary>
        private void BuscarPedidosFaturadosNaoEntreguesERP(MuLogErroSiteDto muLogErro)
        {
            LogInfo($"Buscando pedidos faturados mas não entregues no ERP.");

            var filtroMu = new FiltroMuDto()
            {
                OidPlataforma = _iderisRepository.ObterOidPlataforma(),
            };

            var responseMu = _muRepository.ObterPedidosFaturadosNaoEntreguesERP(filtroMu);

            if (responseMu.HasError)
            {
                muLogErro.Operacao = OperacaoIntegracaoECommerce.EXP.ToString();
                muLogErro.ComandoErro = responseMu.StringChamadaApi;
                throw new ExternalException(responseMu.Error.UserMessage);
            }
            if (responseMu.Data != null)
            {
                // Copies the data into a list, so the loop iterates a snapshot of the response.
                _pedidosParaIntegracao = responseMu.Data.ToList();
            }

            LogInfo($"Concluída a pedidos faturados mas não entregues no ERP.");
        }

        /// <summary>
        /// Looks the ERP order up on the integrator by its integrator number, with null as the
        /// second argument. The order counts as found only when the status is SUCESSO and the
        /// returned object is not null; otherwise it throws. The catch wraps every failure,
        /// including that one and delivery-registration errors, in a new ExternalException with a
        /// "Motivo:" prefix. It also sets Codigo to the order number and Operacao to IMP, which
        /// overwrites the EXP set by the invoice step.
        /// </summary>
        private void IntegrarPedidosNaoEntregues(PedidoECommerceFaturadoNaoEntregueDto pedidoNaoEntregue, MuLogErroSiteDto muLogErro)
        {
            try
            {
                LogInfo($"Buscando pedido na API {_iderisRepository.ObterNomePlataformaIntegracao()}: [{pedidoNaoEntregue.NumeroPedidoIntegrador}].");

                // BUSCAR PEDIDO INTEGRADOR
                var responsePedidoIderis = _iderisRepository.ObterPedidoPorCodigoECommerce(pedidoNaoEntregue.NumeroPedidoIntegrador, null);

                if (responsePedidoIderis.Status == StatusOperacao.SUCESSO 
                    && responsePedidoIderis.Resultado.ObjetoRetorno != null)
                {
                    _pedido = responsePedidoIderis.Resultado.ObjetoRetorno;
                    // Copies the ERP order number onto the integrator order, because the invoice
                    // lookup in ObterIntegrarNotasNaoEntreguesPedido filters by it.
                    _pedido.NumeroPedidoERP = pedidoNaoEntregue.NumeroPedidoErp;

                    LogInfo($"Validando status[{_pedido.statusDescription}] do pedido[{_pedido.Id}] a integrar.");

                    // Orders that are not yet delivered are only logged. They stay invoiced but
                    // undelivered in the ERP, so a later run will check them again.
                    if (ValidarPedidoComStatusEntregue(_pedido))
                    {
                        LogInfo($"Pedido[{_pedido.Id}] está marcado com status 'ENTREGUE'");
                        LogInfo($"Atualizando status de entrega do pedido[{_pedido.Id}, NumeroPedidoERP: {_pedido.NumeroPedidoERP}] no ERP");

                        // Integrar a Notas Não Entregues
                        ObterIntegrarNotasNaoEntreguesPedido(_pedido, muLogErro);

                        LogInfo($"Status de entrega pedido[{_pedido.Id}, NumeroPedidoERP: {_pedido.NumeroPedidoERP}] no ERP atualizado.");
                    }
                    else
                    {
                        LogInfo($"Pedido[{_pedido.Id}] ainda NÃO está marcado com status 'ENTREGUE'");
                    }
                }
                else
                {
                    throw new ExternalException($"Não foi encontrado o pedido CODIGO: {pedidoNaoEntregue.NumeroPedidoIntegrador} na plataforma [{_iderisRepository.ObterNomePlataformaIntegracao()}].");
                }
            }
            catch (Exception ex)
            {
                muLogErro.Codigo = pedidoNaoEntregue.NumeroPedidoIntegrador;
                muLogErro.Operacao = OperacaoIntegracaoECommerce.IMP.ToString();
                throw new ExternalException($"Não foi possível integrar pedido faturado não entregue. Motivo: {ex.Message}");
            }
        }

        /// <summary>
        /// Fetches the ERP's undelivered invoices for the order and registers a delivery for each
        /// one in turn. A null or empty list does nothing and raises no error. The loop stops at
        /// the first failed registration, and invoices already confirmed earlier in the loop stay
        /// confirmed.
        /// </summary>
        private void ObterIntegrarNotasNaoEntreguesPedido(PedidoDetalhadoIderisDto pedido, MuLogErroSiteDto muLogErro)
        {
            var filtro = new FiltroNotasNaoEntreguesPedidoDto()
            {
                OidPlataforma = _iderisRepository.ObterOidPlataforma(),
                NumPedErp = pedido.NumeroPedidoERP
            };

            LogInfo($"Obtendo notas não entregues pedido ecommerce.");
            var responseMu = _muRepository.ObterNotasNaoEntreguesPedidoECommerceERP(filtro, GetLogger());
            LogInfo($"Notas não entregues pedido ecommerce obtidas com {(responseMu.HasError ? "ERRO" : "SUCESSO")}.");

            if (responseMu.HasError)
            {
                muLogErro.Operacao = OperacaoIntegracaoECommerce.EXP.ToString();
                muLogErro.ComandoErro = responseMu.StringChamadaApi;
                throw new ExternalException(responseMu.Error.UserMessage);
            }

            if (responseMu.Data != null && responseMu.Data.Count > 0)
            {
                // The field keeps the last order's invoice list after the loop; only this method
                // reads it.
                _notasParaIntegracao = responseMu.Data;

                foreach (var nota in _notasParaIntegracao)
                {
                    // The delivery date comes from the integrator's delivered text, parsed with
                    // DateTime.Parse and the current culture. If that text is null or empty, the
                    // database time is used. Text that cannot be parsed throws FormatException,
                    // which the caller wraps as an order failure.
                    var confirmarEntrega = new RegistrarEntregaDto()
                    {
                        NumOrdNotaSaida = nota.NumOrd,
                        DataEntrega = !string.IsNullOrEmpty(pedido.delivered) ? DateTime.Parse(pedido.delivered) : _dataHoraBD,
                        CodigoTransportadora = nota.CodTran,
                        AtualizarControleEntregaNotaFiscalECommerce = true
                    };

                    LogInfo($"Confirmando entrega expedição");
                    var responseMuEntrega = _muRepository.RegistrarEntregaPedidoECommerce(confirmarEntrega, GetLogger());
                    LogInfo($"Entrega expedição confirmada com {(responseMuEntrega.HasError ? "ERRO" : "SUCESSO")}.");

                    // On failure it marks the record as EXP with the API call text and throws, so
                    // the remaining invoices of this order are not registered.
                    if (responseMuEntrega.HasError)
                    {
                        muLogErro.Operacao = OperacaoIntegracaoECommerce.EXP.ToString();
                        muLogErro.ComandoErro = responseMuEntrega.StringChamadaApi;
                        throw new ExternalException(responseMuEntrega.Error.UserMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Compares the strings trimmed and case-insensitively, so " Delivered " matches a
        /// parameter of "DELIVERED". A null status description throws, and the caller reports that
        /// as an order failure.
        /// </summary>
        private bool ValidarPedidoComStatusEntregue(PedidoDetalhadoIderisDto pedido)
        {
            if (pedido.statusDescription.Trim().ToUpper().Equals(_statusPedidoEntregue.Trim().ToUpper()))
            {
                return true;
            }
            return false;
        }

        //metodos para configurações de sites ecommerce
        private void ObterConfiguracaoPlataforma(MuLogErroSiteDto muLogErro)
        {
            // Loads this platform's configuration by oid. An API error throws a plain Exception
            // with the call text, which is only written to the file log. An empty result throws
            // ExternalException with Codigo "0" and Operacao VAL, which is also saved. Only the
            // first entry is kept.
            LogInfo($"Obtendo configurações da plataforma [{_iderisRepository.ObterNomePlataformaIntegracao()}].");

            var filtroConfigPlataforma = new FiltroConfiguracaoPlataformaDto()
            {
                OidPlataforma = _iderisRepository.ObterOidPlataforma(),
            };

            var responsePlataforma = _muRepository.ObterConfiguracaoPlataformaEcommerce(filtroConfigPlataforma);

            if (responsePlataforma.HasError)
            {
                throw new Exception(responsePlataforma.Error.UserMessage + $"| Chamada API: [{responsePlataforma.StringChamadaApi}]");
            }
            if (responsePlataforma.Data == null || responsePlataforma.Data.Count == 0)
            {
                muLogErro.Codigo = "0";
                muLogErro.Operacao = OperacaoIntegracaoECommerce.VAL.ToString();
                muLogErro.ComandoErro = responsePlataforma.StringChamadaApi;
                throw new ExternalException($"Não foi encontrado a plataforma [{_iderisRepository.ObterNomePlataformaIntegracao()}] no cadastro de plataforma");
            }

            _configuracaoPlataforma = responsePlataforma.Data[0];

            LogInfo($"Configurações da plataforma [{_iderisRepository.ObterNomePlataformaIntegracao()}] obtidas com sucesso.");
        }

        //métodos para parametrização de status de pedido
        private void ObterParametroStatusPedidoCancelado()
        {
            LogInfo($"Obtendo status dos pedidos cancelados da plataforma [{_iderisRepository.ObterNomePlataformaIntegracao()}].");

            // A null result stops the run. A non-null parameter is accepted with whatever value it
            // has.
            var parametro = _parametrizacaoService.ObterParametrizacao(STATUS_PEDIDO_CANCELADO);
            if (parametro != null)
            {
                _statusPedidoCancelado = parametro.Valor;
            }
            else
            {
                throw new ExternalException($"Não foi possível obter parâmetro do status de pedidos cancelados. Verifique o LOG pelo objeto 'PARAMETRO' para verificar os erros.");
            }

            LogInfo($"Status de pedidos cancelados [{_statusPedidoCancelado}] da plataforma [{_iderisRepository.ObterNomePlataformaIntegracao()}] obtido com sucesso.");
        }

        private void ObterParametroStatusPedidoEntregue()
        {
            LogInfo($"Obtendo status dos pedidos entregues da plataforma [{_iderisRepository.ObterNomePlataformaIntegracao()}].");

            // The value stored here is what ValidarPedidoComStatusEntregue and the
            // status-existence check compare against.
            var parametro = _parametrizacaoService.ObterParametrizacao(STATUS_PEDIDO_ENTREGUE);
            if (parametro != null)
            {
                _statusPedidoEntregue = parametro.Valor;
            }
            else
            {
                throw new ExternalException($"Não foi possível obter parâmetro do status de pedidos entregues. Verifique o LOG pelo objeto 'PARAMETRO' para verificar os erros.");
            }

            LogInfo($"Status de pedidos entregues [{_statusPedidoEntregue}] da plataforma [{_iderisRepository.ObterNomePlataformaIntegracao()}] obtido com sucesso.");
        }

        private void ObterParametroStatusPedidoFaturado()
        {
            LogInfo($"Obtendo status dos pedidos faturados da plataforma [{_iderisRepository.ObterNomePlataformaIntegracao()}].");

            var parametro = _parametrizacaoService.ObterParametrizacao(STATUS_PEDIDO_FATURADO);
            if (parametro != null)
            {
                _statusPedidoFaturado = parametro.Valor;
            }
            else
            {
                throw new ExternalException($"Não foi possível obter parâmetro do status de pedidos faturados. Verifique o LOG pelo objeto 'PARAMETRO' para verificar os erros.");
            }

            LogInfo($"Status de pedidos faturados [{_statusPedidoFaturado}] da plataforma [{_iderisRepository.ObterNomePlataformaIntegracao()}] obtido com sucesso.");
        }

        private void VerificarDuplicidadeStatusPedidoCanceladoEntregue()
        {
            LogInfo($"Verificando duplicidade dos parâmetros {_statusPedidoCancelado} e {_statusPedidoEntregue}");
            _parametrizacaoService.VerificarDuplicidadeParametros(_statusPedidoCancelado, _statusPedidoEntregue, STATUS_PEDIDO_CANCELADO, STATUS_PEDIDO_ENTREGUE, ObjetoIntegracaoECommerce.ENTREGAPEDIDO);
            LogInfo($"Verificação dos parâmetros {_statusPedidoCancelado} e {_statusPedidoEntregue} concluída com sucesso!");
        }

        private void VerificarDuplicidadeStatusPedidoFaturadoEntregue()
        {
            LogInfo($"Verificando duplicidade dos parâmetros {_statusPedidoFaturado} e {_statusPedidoEntregue}");
            _parametrizacaoService.VerificarDuplicidadeParametros(_statusPedidoFaturado, _statusPedidoEntregue, STATUS_PEDIDO_FATURADO, STATUS_PEDIDO_ENTREGUE, ObjetoIntegracaoECommerce.ENTREGAPEDIDO);
            LogInfo($"Verificação dos parâmetros {_statusPedidoFaturado} e {_statusPedidoEntregue} concluída com sucesso!");
        }

        //métodos para obtenção de status de integrador (ideris)
        private void ObterListaStatusIntegrador()
        {
            // An empty or null list throws, because the delivered-status check that runs next
            // could never succeed without it. The catch only rethrows the exception unchanged.
            LogInfo($"Buscando lista de status {_iderisRepository.ObterNomePlataformaIntegracao()}");
            try
            {
                _listaStatus = _parametrizacaoService.ObterListaStatusIntegradorIderis(false);

                if (_listaStatus == null || _listaStatus.Count == 0)
                {
                    throw new Exception($"Não foram encontrados registros de Status | API {_iderisRepository.ObterNomePlataformaIntegracao()}");
                }
            }
            catch (Exception)
            {
                throw;
            }
            LogInfo($"Lista de status {_iderisRepository.ObterNomePlataformaIntegracao()} obtida com sucesso.");
        }

        /// <summary>
        /// Searches the cached integrator status list in order and returns the id of the first
        /// status whose trimmed, upper-cased description equals nomeStatus. A null nomeStatus never
        /// matches. When nothing matches, it looks up the parameter's display name for the message,
        /// marks the record as VAL with Codigo "0", and throws ExternalException.
        /// </summary>
        private int VerificarExistenciaStatusNoIntegrador(string nomeStatus, string nomeInternoParametro, MuLogErroSiteDto muLogErro)
        {
            LogInfo($"Verificando a existência do status '{nomeStatus}' no integrador {_iderisRepository.ObterNomePlataformaIntegracao()}");
            var idStatus = 0;
            var statusEncontrado = false;

            foreach (var st in _listaStatus)
            {
                if (st.Description.Trim().ToUpper().Equals(nomeStatus?.Trim().ToUpper()))
                {
                    idStatus = st.Id;
                    statusEncontrado = true;
                    break;
                }
            }

            if (statusEncontrado)
            {
                LogInfo($"Verificação concluída. Status '{nomeStatus}' existe no integrador {_iderisRepository.ObterNomePlataformaIntegracao()}");
                return idStatus;
            }
            else
            {
                var nomeParam = _parametrizacaoService.ObterNomeParametroMU(nomeInternoParametro);
                muLogErro.Codigo = "0";
                muLogErro.Operacao = OperacaoIntegracaoECommerce.VAL.ToString();
                throw new ExternalException($"O valor '{nomeStatus}' configurado no parâmetro '{nomeParam}' não existe no cadastro de status do integrador.");
            }
        }

        //método para obter data hora BD
        private void ObterDataHoraAtualBD(MuLogErroSiteDto muLogErro)
        {
            LogInfo($"Obtendo Data/Hora atual Banco de Dados.");
            // Uses the database clock instead of the local clock, so fallback delivery dates come
            // from the database server's time.
            var response = _muRepository.ObterDataHoraBancoDeDados();
            if (response.HasError)
            {
                // This failure is reported as a validation error with Codigo "0" and the API call
                // text, and the run stops before any order is processed.
                muLogErro.Codigo = "0";
                muLogErro.Operacao = OperacaoIntegracaoECommerce.VAL.ToString();
                muLogErro.ComandoErro = response.StringChamadaApi;
                var mensagemErro = response.HasError ? $" Mensagem de erro: {response.Error.UserMessage}" : "";
                throw new ExternalException($"Não foi possivel obter DataHora do banco de dados.{mensagemErro}");
            }
            _dataHoraBD = response.Data;
            LogInfo($"Data/Hora atual Banco de Dados obtida com sucesso.");
        }
        #endregion
    }
}
