/*
 * Finds invoices whose delivery the ERP has confirmed at shipping for the current platform. For
 * each one it looks up the matching order in the integrator API, can move that order to the
 * configured delivered status, and then stamps the delivery in the ERP control with the database's
 * current time. The public entry method creates a daily log, loads the status parameters, the
 * integrator's status list and the delivered status id into fields, fetches the invoices and then
 * loops over them. The private helpers read and write those shared fields and one shared error
 * record, so they rely on that order of calls. A failure on one invoice is logged and saved as an
 * error record and the loop goes on; a setup failure skips the loop.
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
using Serilog;
using Serilog.Core;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MonitorIntegracaoECommerce.Business.Services
{
    public class EntregasErpService : BaseService, IEntregasErpService
    {
        private IParametrizacaoService _parametrizacaoService;
        /// <summary>
        /// Status descriptions read from parametrization at the start of each run. Of these, only
        /// the delivered one is compared against order descriptions and the integrator's status
        /// list here.
        /// </summary>
        private string _statusPedidoCancelado;
        private string _statusPedidoEntregue;
        private string _statusPedidoFaturado;
        /// <summary>
        /// Id of the delivered status, found by description in _listaStatus. It is sent as the new
        /// status whenever an order is updated.
        /// </summary>
        private int _idStatusPedidosEntregues;
        /// <summary>
        /// Read once per run. When false, orders are still fetched and the ERP control is still
        /// stamped, but no status change is sent to the integrator.
        /// </summary>
        private bool _atualizarStatus;
        public event Action<PlataformaIntegradorECommerce> OnFinalizar;
        /// <summary>
        /// Holds the order fetched for the invoice being processed; each successful lookup
        /// overwrites it.
        /// </summary>
        private PedidoDetalhadoIderisDto _pedido = null;
        /// <summary>
        /// Integrator status list, loaded once per run and searched by
        /// VerificarExistenciaStatusNoIntegrador.
        /// </summary>
        private IList<StatusPedidoIderisDto> _listaStatus;
        private IList<NotaEntreguePedidosDto> _notasParaIntegracao;
        private PlataformaECommerceDto _configuracaoPlataforma;
        private Logger _log;
        /// <summary>
        /// Captured once per run, before any invoice is processed, so every control update in one
        /// run gets the same DataEntrega.
        /// </summary>
        private DateTime _dataHoraBD;

        /// <summary>
        /// Keys passed to the parametrization service. VerificarExistenciaStatusNoIntegrador also
        /// uses them to look up the parameter's display name for error messages.
        /// </summary>
        public const string STATUS_PEDIDO_CANCELADO = "STATUS_PEDIDO_CANCELADO";
        public const string STATUS_PEDIDO_FATURADO = "STATUS_PEDIDO_FATURADO";
        public const string STATUS_PEDIDO_ENTREGUE = "STATUS_PEDIDO_ENTREGUE";

        public EntregasErpService(
            IMapper mapper,
            IMURepository muRepository,
            IIderisRepository iderisRepository,
            IParametrizacaoService muParametrizacaoService) : base(mapper, muRepository, iderisRepository)
        {
            _parametrizacaoService = muParametrizacaoService;
        }

        /// <summary>
        /// The file name comes from the local date in dd/MM/yyyy with slashes turned into
        /// underscores, giving one file per day under LogEntregasConfirmadasExpedicao. Disposing
        /// the previous logger first keeps repeated runs from leaving the old file handle open. The
        /// sink allows shared access, caps a file at 1073741824 bytes (1 GiB) and keeps up to 31
        /// files.
        /// </summary>
        private void ConfigurarLog()
        {
            var dataLog = DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "_");

            _log?.Dispose();
            _log = new LoggerConfiguration()
                .WriteTo.File(TextHelper.ObterCaminhoLogs() + "LogEntregasConfirmadasExpedicao/" + dataLog + ".txt",
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                    fileSizeLimitBytes: 1073741824, shared: true, retainedFileCountLimit: 31)
                .CreateLogger();

            // Hands the new logger to the base class before any LogInfo or LogError call of the
            // run.
            SetLogger(_log);
        }

        public void IntegrarEntregasErpParaIntegrador()
        {
            ConfigurarLog();
            // Set only by failures inside the per-invoice loop. A setup failure jumps to the outer
            // catch, so the summary line with SUCESSO or ERRO is never written.
            bool comErro = false;

            // Must be read before the loop, because IntegrarNotaFiscal checks _atualizarStatus for
            // every invoice.
            _atualizarStatus = _iderisRepository.ObterAtualizarStatus();

            LogInfo("");
            LogInfo("Iniciando Integração Entregas ERP/API [" + _iderisRepository.ObterNomePlataformaIntegracao() + "].");
            LogInfo("");

            // A single error record is shared by the whole run, and helpers fill in Codigo,
            // Operacao and ComandoErro before throwing. The loop resets Codigo and ComandoErro for
            // each invoice. Operacao and MensagemErro keep the values from an earlier failed
            // invoice until overwritten.
            var muLogErro = new MuLogErroSiteDto
            {
                Objeto = ObjetoIntegracaoECommerce.ENTREGAPEDIDO.ToString(),
                ComandoErro = "IntegrarEntregasErpParaIntegrador"
            };

            try
            {
                ObterDataHoraAtualBD(muLogErro);
                ObterParametroStatusPedidoCancelado();
                ObterParametroStatusPedidoEntregue();
                ObterParametroStatusPedidoFaturado();
                ObterListaStatusIntegrador();

                // Throws ExternalException if the configured delivered description is not in the
                // integrator's list, which stops the run before any invoice is read.
                _idStatusPedidosEntregues = VerificarExistenciaStatusNoIntegrador(_statusPedidoEntregue, STATUS_PEDIDO_ENTREGUE, muLogErro);

                BuscarNotasComEntregaConfirmadaNoERP(muLogErro);

                // Also covers the case where the ERP returned no data and the field was never set.
                if (_notasParaIntegracao == null || _notasParaIntegracao.Count == 0)
                {
                    LogInfo($" Não existem notas a serem integradas do ERP para a API {_iderisRepository.ObterNomePlataformaIntegracao()}");
                    
                }
                else
                {
                    foreach (var item in _notasParaIntegracao)
                    {
                        try
                        {
                            muLogErro.Codigo = item.NumeroPedidoIntegrador;
                            muLogErro.ComandoErro = "IntegrarEntregasErpParaIntegrador";
                            LogInfo("");

                            // Orders whose integrator number contains "TESTE#" skip the API
                            // completely, but their ERP control is still stamped with the run's
                            // delivery time.
                            if (!item.NumeroPedidoIntegrador.Contains("TESTE#"))
                            {
                                LogInfo($"Integrando nota fiscal[{item.NumeroOrdem}] do pedido [{item.NumeroPedidoErp}]" +
                                $" com a API {_iderisRepository.ObterNomePlataformaIntegracao()}.");

                                IntegrarNotaFiscal(item, muLogErro);

                                LogInfo($"Conluída integração da nota fiscal[{item.NumeroOrdem}] do pedido [{item.NumeroPedidoErp}] " +
                                $"com a API {_iderisRepository.ObterNomePlataformaIntegracao()}.");
                            }
                            else
                            {
                                LogInfo($"A nota fiscal[{item.NumeroOrdem}] não será integrada pois está vinculada" +
                                $" a um pedido [{item.NumeroPedidoErp}] de teste.");

                                LogInfo($"Atualizando controle integração entrega nota fiscal da nota[{item.NumeroOrdem}] do pedido[{item.NumeroPedidoIntegrador}].");
                                AtualizarControleEntregaNotaFiscalPedido(item, muLogErro);
                                LogInfo($"Controle integração entrega nota fiscal da nota[{item.NumeroOrdem}] do pedido[{item.NumeroPedidoIntegrador}] atualizado.");
                            }

                            LogInfo("");
                        }
                        catch (BadRequestException ba)
                        {
                            comErro = true;
                            LogError(ba.Message);
                            muLogErro.MensagemErro = ba.Message;
                            _muRepository.GravarMuLogErroSite(muLogErro);
                        }
                        catch (ExternalException ex)
                        {
                            comErro = true;
                            LogError(ex.Message);
                            muLogErro.MensagemErro = ex.Message;
                            _muRepository.GravarMuLogErroSite(muLogErro);
                        }
                        catch (Exception ex)
                        {
                            comErro = true;
                            // Only the inner message is kept; the inner exception passed in is a
                            // fresh Exception built from ex.Message, not ex itself.
                            var exception = new Exception($"Erro ao integrar nota fiscal [{item.NumeroOrdem}] do pedido [{item.NumeroPedidoErp}] " +
                                $"da API {_iderisRepository.ObterNomePlataformaIntegracao()}", new Exception(ex.Message))
                            {
                                Source = $"MonitorIntegracaoECommerce.EntregasConfirmadasExpedicao"
                            };
                            LogError(exception.Message + ": " + ex.Message);
                            muLogErro.MensagemErro = exception.Message + ": " + ex.Message;
                            _muRepository.GravarMuLogErroSite(muLogErro);
                        }

                    }
                }

                LogInfo("Integração de Entregas MU/" + _iderisRepository.ObterNomePlataformaIntegracao() + " concluída com " + (comErro ? "ERRO" : "SUCESSO") + "!");

            }
            catch (ExternalException ex)
            {
                LogError(ex.Message);
                muLogErro.MensagemErro = ex.Message;
                _muRepository.GravarMuLogErroSite(muLogErro);
            }
            catch (Exception ex)
            {
                var exception = new Exception("Erro Ao Integrar Entregas MU/ " + _iderisRepository.ObterNomePlataformaIntegracao(), new Exception(ex.Message))
                {
                    Source = "MonitorIntegracaoECommerce.EntregasConfirmadasExpedicao"
                };
                LogError(exception.Message + ": " + ex.Message);
            }

            // Runs after both the normal path and the outer catch blocks, so listeners are told
            // the run ended even when setup failed.
            OnFinalizar(_iderisRepository.ObterPlataformaIntegracao());
        }

        /// <summary>
        /// Filters by the platform's oid. On an error it marks the shared record with operation ENT
        /// and the API call text, then throws ExternalException, which the outer catch handles.
        /// </summary>
        private void BuscarNotasComEntregaConfirmadaNoERP(MuLogErroSiteDto muLogErro)
        {
            LogInfo("Buscando notas com entrega confirmada no ERP.");

            var filtro = new FiltroMuDto
            {
                OidPlataforma = _iderisRepository.ObterOidPlataforma()
            };

            ResponseMuDto<IList<NotaEntreguePedidosDto>> response = _muRepository.ObterNotasComEntregaConfirmadaNaExpedicao(filtro);
            if (response.HasError)
            {
                muLogErro.Operacao = OperacaoIntegracaoECommerce.ENT.ToString();
                muLogErro.ComandoErro = response.StringChamadaApi;

                throw new ExternalException(response.Error.UserMessage);
            }

            // When Data is null the field keeps whatever it already held; before any assignment
            // that is null, which the caller treats as having no invoices.
            if (response.Data != null)
            {
                _notasParaIntegracao = response.Data;
            }

            LogInfo("Concluída a busca de notas com entrega confirmada no ERP..");
        }

        /// <summary>
        /// Any failure inside, including its own not-found exception and exceptions from the
        /// helpers it calls, is wrapped again as an ExternalException with the prefix "Não foi
        /// possível integrar nota". The loop's ExternalException branch then receives it. This
        /// catch also sets Operacao to ENT, replacing the IMP or A that a helper may have set just
        /// before.
        /// </summary>
        private void IntegrarNotaFiscal(NotaEntreguePedidosDto nota, MuLogErroSiteDto muLogErro)
        {
            try
            {
                LogInfo("Buscando pedido na API " + _iderisRepository.ObterNomePlataformaIntegracao() + ": [" + nota.NumeroPedidoIntegrador + "].");

                var response = _iderisRepository.ObterPedidoPorCodigoECommerce(nota.NumeroPedidoIntegrador, null);



                // The order counts as found only when the call reports SUCESSO and the returned
                // object is not null; anything else throws the not-found message below.
                if (response.Status == StatusOperacao.SUCESSO && response.Resultado.ObjetoRetorno != null)
                {
                    _pedido = response.Resultado.ObjetoRetorno;

                    if (_atualizarStatus)
                    {
                        LogInfo($"Validando status[{_pedido.statusDescription}] do pedido[{_pedido.Id}] a importar.");
                        // Skips the API update when the order already shows the delivered
                        // description, ignoring case and surrounding spaces.
                        if (!ValidarSePedidoEstaComStatusEntregue(_pedido))
                        {
                            LogInfo($"Pedido[{_pedido.Id}] ainda não está marcado com status 'ENTREGUE'");

                            LogInfo($"Atualizando status pedido[{_pedido.Id}] no integrador {_iderisRepository.ObterNomePlataformaIntegracao()}");
                            AtualizarStatusPedidoNoIntegrador(_pedido, muLogErro);
                            LogInfo($"Status pedido[{_pedido.Id}] no integrador {_iderisRepository.ObterNomePlataformaIntegracao()} atualizado.");
                        }
                        else
                        {
                            LogInfo($"Pedido[{_pedido.Id}] JÁ está marcado com status 'ENTREGUE'");
                        }
                    }

                    LogInfo($"Atualizando controle integração entrega nota fiscal da nota[{nota.NumeroOrdem}] do pedido[{_pedido.Id}].");
                    // Runs only after any status update has succeeded. If that update throws, this
                    // invoice's control is not stamped in this run.
                    AtualizarControleEntregaNotaFiscalPedido(nota, muLogErro);
                    LogInfo($"Controle integração entrega nota fiscal da nota[{nota.NumeroOrdem}] do pedido[{_pedido.Id}] atualizado.");


                }
                else
                {
                    throw new ExternalException("Não foi encontrado o pedido CODIGO: " + nota.NumeroPedidoIntegrador +
                                         " na plataforma [" + _iderisRepository.ObterNomePlataformaIntegracao() + "].");
                }
            }
            catch (Exception ex)
            {
                muLogErro.Codigo = nota.NumeroPedidoIntegrador;
                muLogErro.Operacao = OperacaoIntegracaoECommerce.ENT.ToString();
                throw new ExternalException("Não foi possível integrar nota. Motivo: " + ex.Message);
            }
        }

        /// <summary>
        /// Stamps the ERP control for one invoice, using the order number and NumOrd as the key and
        /// the run's database time as DataEntrega. On error the record's Codigo becomes the invoice
        /// number, not the order number, and the operation becomes A.
        /// </summary>
        private void AtualizarControleEntregaNotaFiscalPedido(NotaEntreguePedidosDto nota, MuLogErroSiteDto muLogErro)
        {
            ControleIntegracaoNotaFiscalPedidoDto controleIntegracaoNotaFiscalPedidoDto = new ControleIntegracaoNotaFiscalPedidoDto
            {
                NumeroPedidoErp = nota.NumeroPedidoErp,
                NumOrd = nota.NumeroOrdem,
                DataEntrega = _dataHoraBD
            };

            var response = _muRepository.AtualizarControleEntregaNotaFiscalPedidoECommerce(controleIntegracaoNotaFiscalPedidoDto);
            if (response.HasError)
            {
                muLogErro.Codigo = nota.NumeroNota;
                muLogErro.Operacao = OperacaoIntegracaoECommerce.A.ToString();

                throw new ExternalException(response.Error.UserMessage);
            }
        }

        /// <summary>
        /// Sends the delivered status id, both as an int and as its string form, for one order. A
        /// null result object or AtualizadoComSucesso being false is treated as failure.
        /// strParametros is filled only after the form object is built, so an earlier failure falls
        /// back to "AtualizarStatusIntegrador" as ComandoErro.
        /// </summary>
        private void AtualizarStatusPedidoNoIntegrador(PedidoDetalhadoIderisDto pedido, MuLogErroSiteDto muLogErro)
        {
            string strParametros = string.Empty;

            try
            {
                var dadosFormulario = new AtualizarStatusPedidoIderisDto
                {
                    orderId = pedido.Id,
                    statusId = _idStatusPedidosEntregues,
                    strId = _idStatusPedidosEntregues.ToString()
                };
                strParametros = $"Parâmetros da chamada: IdPedidos = {pedido.Id}, IdNovoStatus = {_idStatusPedidosEntregues}.";

                var response = _iderisRepository.AtualizarStatusPedidoECommerce(dadosFormulario, null);
                if (response.Resultado.ObjetoRetorno == null || !response.Resultado.ObjetoRetorno.AtualizadoComSucesso)
                {
                    throw new Exception("Erro não especificado.");
                }
            }
            catch (Exception ex)
            {
                muLogErro.Codigo = pedido.Id.ToString();
                muLogErro.Operacao = OperacaoIntegracaoECommerce.IMP.ToString();
                muLogErro.ComandoErro = (!string.IsNullOrEmpty(strParametros)) ? strParametros : "AtualizarStatusIntegrador";
                throw new ExternalException($"Erro ao atualizar status do pedido [{pedido.Id}] na API {_iderisRepository.ObterNomePlataformaIntegracao()}: " + ex.Message);
            }
        }

        /// <summary>
        /// Trims and upper-cases both sides before comparing. For example, " entregue " matches a
        /// parameter value of "ENTREGUE".
        /// </summary>
        private bool ValidarSePedidoEstaComStatusEntregue(PedidoDetalhadoIderisDto pedido)
        {
            if (pedido.statusDescription.Trim().ToUpper().Equals(_statusPedidoEntregue.Trim().ToUpper()))
                return true;

            return false;
        }

        /// <summary>
        /// Loads the platform's configuration rows for its oid and keeps only the first one. A
        /// repository error throws a plain Exception with the API call text. An empty result throws
        /// ExternalException with operation VAL and Codigo "0".
        /// </summary>
        private void ObterConfiguracaoPlataforma(MuLogErroSiteDto muLogErro)
        {
            LogInfo("Obtendo configurações da plataforma [" + _iderisRepository.ObterNomePlataformaIntegracao() + "].");

            var filtro = new FiltroConfiguracaoPlataformaDto
            {
                OidPlataforma = _iderisRepository.ObterOidPlataforma()
            };

            var response = _muRepository.ObterConfiguracaoPlataformaEcommerce(filtro);
            if (response.HasError)
            {
                throw new Exception(response.Error.UserMessage + "| Chamada API: [" + response.StringChamadaApi + "]");
            }

            if (response.Data == null || response.Data.Count == 0)
            {
                muLogErro.Codigo = "0";
                muLogErro.Operacao = OperacaoIntegracaoECommerce.VAL.ToString();
                muLogErro.ComandoErro = response.StringChamadaApi;
                throw new ExternalException("Não foi encontrado a plataforma [" + _iderisRepository.ObterNomePlataformaIntegracao() +
                                                         "] no cadastro de plataforma");
            }

            _configuracaoPlataforma = response.Data[0];

            LogInfo("Configurações da plataforma [" + _iderisRepository.ObterNomePlataformaIntegracao() + "] obtidas com sucesso.");
        }

        /// <summary>
        /// A missing parameter throws ExternalException pointing the reader to the PARAMETRO log
        /// entries. The two methods below follow the same pattern for the delivered and invoiced
        /// keys.
        /// </summary>
        private void ObterParametroStatusPedidoCancelado()
        {
            LogInfo("Obtendo status dos pedidos cancelados da plataforma [" + _iderisRepository.ObterNomePlataformaIntegracao() + "].");

            var parametroStatusCancelado = _parametrizacaoService.ObterParametrizacao(STATUS_PEDIDO_CANCELADO);
            if (parametroStatusCancelado != null)
            {
                _statusPedidoCancelado = parametroStatusCancelado.Valor;
            }
            else
            {
                throw new ExternalException("Não foi possível obter parâmetro do status de pedidos cancelados." +
                                                     " Verifique o LOG pelo objeto 'PARAMETRO' para verificar os erros.");
            }

            LogInfo("Status de pedidos cancelados [" + _statusPedidoCancelado + "] da plataforma [" + _iderisRepository.ObterNomePlataformaIntegracao() + "] obtido com sucesso.");
        }

        private void ObterParametroStatusPedidoEntregue()
        {
            LogInfo("Obtendo status dos pedidos entregues da plataforma [" + _iderisRepository.ObterNomePlataformaIntegracao() + "].");

            var parametroStatusEntregue = _parametrizacaoService.ObterParametrizacao(STATUS_PEDIDO_ENTREGUE);
            if (parametroStatusEntregue != null)
            {
                _statusPedidoEntregue = parametroStatusEntregue.Valor;
            }
            else
            {
                throw new ExternalException("Não foi possível obter parâmetro do status de pedidos entregues." +
                                                     " Verifique o LOG pelo objeto 'PARAMETRO' para verificar os erros.");
            }

            LogInfo("Status de pedidos entregues [" + _statusPedidoEntregue + "] da plataforma [" + _iderisRepository.ObterNomePlataformaIntegracao() + "] obtido com sucesso.");
        }

        private void ObterParametroStatusPedidoFaturado()
        {
            LogInfo("Obtendo status dos pedidos faturados da plataforma [" + _iderisRepository.ObterNomePlataformaIntegracao() + "].");

            var parametroStatusFaturado = _parametrizacaoService.ObterParametrizacao(STATUS_PEDIDO_FATURADO);
            if (parametroStatusFaturado != null)
            {
                _statusPedidoFaturado = parametroStatusFaturado.Valor;
            }
            else
            {
                throw new ExternalException("Não foi possível obter parâmetro do status de pedidos faturados." +
                                                     " Verifique o LOG pelo objeto 'PARAMETRO' para verificar os erros.");
            }

            LogInfo("Status de pedidos faturados [" + _statusPedidoFaturado + "] da plataforma [" + _iderisRepository.ObterNomePlataformaIntegracao() + "] obtido com sucesso.");
        }

        /// <summary>
        /// Passes both parameter values, their keys and the ENTREGAPEDIDO object to the
        /// parametrization service's duplicate check. The method below does the same for the
        /// invoiced and delivered pair.
        /// </summary>
        private void VerificarDuplicidadeStatusPedidoCanceladoEntregue()
        {
            LogInfo("Verificando duplicidade dos parâmetros " + _statusPedidoCancelado + " e " + _statusPedidoEntregue);

            _parametrizacaoService.VerificarDuplicidadeParametros(_statusPedidoCancelado, _statusPedidoEntregue, STATUS_PEDIDO_CANCELADO,
                                                            STATUS_PEDIDO_ENTREGUE, ObjetoIntegracaoECommerce.ENTREGAPEDIDO);

            LogInfo("Verificação dos parâmetros " + _statusPedidoCancelado + " e " + _statusPedidoEntregue + " concluída com sucesso!");
        }
        private void VerificarDuplicidadeStatusPedidoFaturadoEntregue()
        {
            LogInfo("Verificando duplicidade dos parâmetros " + _statusPedidoFaturado + " e " + _statusPedidoEntregue);

            _parametrizacaoService.VerificarDuplicidadeParametros(_statusPedidoFaturado, _statusPedidoEntregue, STATUS_PEDIDO_FATURADO,
                                                            STATUS_PEDIDO_ENTREGUE, ObjetoIntegracaoECommerce.ENTREGAPEDIDO);

            LogInfo("Verificação dos parâmetros " + _statusPedidoFaturado + " e " + _statusPedidoEntregue + " concluída com sucesso!");
        }

        /// <summary>
        /// The catch only rethrows with the original stack. A null or empty list raises a plain
        /// Exception, which the outer generic catch logs without saving an error record.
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
        /// Linear search that returns the first id whose description matches after trimming and
        /// upper-casing. For example, with the list {3, "Faturado"}, {7, "Entregue"} and nomeStatus
        /// "entregue ", the method returns 7. A null nomeStatus never matches and ends in the
        /// exception below.
        /// </summary>
        private int VerificarExistenciaStatusNoIntegrador(string nomeStatus, string nomeInternoParametro, MuLogErroSiteDto muLogErro)
        {
            LogInfo("Verificando a existência do status '" + nomeStatus + "' no integrador Ideris");

            int idStatus = 0;
            bool encontrou = false;
            foreach (var item in _listaStatus)
            {
                if (item.Description.Trim().ToUpper().Equals(nomeStatus?.Trim().ToUpper()))
                {
                    idStatus = item.Id;
                    encontrou = true;
                    break;
                }
            }

            if (encontrou)
            {
                LogInfo("Verificação concluída. Status '" + nomeStatus + "' existe no integrador " + _iderisRepository.ObterNomePlataformaIntegracao());

                return idStatus;
            }
            else
            {

                // Looks up the parameter's display name so the message names the setting a user
                // would edit, not the internal key.
                var nomeParametro = _parametrizacaoService.ObterNomeParametroMU(nomeInternoParametro);
                muLogErro.Codigo = "0";
                muLogErro.Operacao = OperacaoIntegracaoECommerce.VAL.ToString();
                throw new ExternalException("O valor '" + nomeStatus + "' configurado no parâmetro '" + nomeParametro + "'" +
                    " não existe no cadastro de status do integrador.");
            }
        }

        /// <summary>
        /// Reads the current time from the database rather than the local clock, so control stamps
        /// follow the server's time. On an error it fills the shared record with operation VAL,
        /// Codigo "0" and the API call text, then throws.
        /// </summary>
        private void ObterDataHoraAtualBD(MuLogErroSiteDto muLogErro)
        {
            LogInfo("Obtendo Data/Hora atual Banco de Dados.");

            var response = _muRepository.ObterDataHoraBancoDeDados();
            if (response.HasError)
            {
                muLogErro.Codigo = "0";
                muLogErro.Operacao = OperacaoIntegracaoECommerce.VAL.ToString();
                muLogErro.ComandoErro = response.StringChamadaApi;

                var detalheErro = response.HasError ? " Mensagem de erro: " + response.Error.UserMessage : "";

                throw new ExternalException("Não foi possivel obter DataHora do banco de dados." + detalheErro);
            }

            _dataHoraBD = response.Data;

            LogInfo("Data/Hora atual Banco de Dados obtida com sucesso.");
        }
    }
}
