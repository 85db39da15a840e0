/*
 * Imports paid e-commerce orders from the integrator API into the ERP and records each import so
 * later runs skip it. IntegrarPedidos is the only public entry point. It sets up a daily log file,
 * reads the database clock, the platform configuration and the parameters into instance fields,
 * then pages through the orders and imports them one at a time through IntegrarPedido and
 * ImportarPedido. Orders that share a cart (orderPackId) are merged into one ERP order, and each
 * of them then gets its own control record, MU log entry and, optionally, a status update.
 * Failures are raised as ExternalException with details set on a shared MuLogErroSiteDto, which
 * the catching method writes to the MU error log.
 */
using AutoMapper;
using MonitorIntegracaoECommerce.Business.Interfaces;
using MonitorIntegracaoECommerce.Enums;
using MonitorIntegracaoECommerce.Helpers;
using MonitorIntegracaoECommerce.Infrastructure.Ideris;
using MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO;
using MonitorIntegracaoECommerce.Infrastructure.MU;
using MonitorIntegracaoECommerce.Infrastructure.MU.DTO;
using Newtonsoft.Json;
using Serilog;
using Serilog.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace MonitorIntegracaoECommerce.Business.Services
{
    /// <summary>
    /// Holds per-run state in fields. IntegrarPedidos must run ObterDataHoraAtualBD,
    /// ObterConfiguracaoPlataforma and ObterParametros before any order is handled, because the
    /// later private methods read those fields.
    /// </summary>
    public class PedidoService : BaseService, IPedidoService
    {
        private IParametrizacaoService _parametrizacaoService;
        private PlataformaECommerceDto _configuracaoPlataforma;
        /// <summary>
        /// Status catalogue loaded from the integrator. The configured status names are resolved
        /// against it, and the results are stored in the two fields below.
        /// </summary>
        private IList<StatusPedidoIderisDto> _listaStatus;
        private StatusPedidoIderisDto _statusPedidoImportar;
        private StatusPedidoIderisDto _statusPedidoImportado;
        /// <summary>
        /// Read at the start of each run, before ObterParametros. It decides whether the "imported"
        /// status parameter is required and whether orders are moved to that status after import.
        /// </summary>
        private bool _atualizarStatus;
        private bool _liberarPendenciaComercial;
        private bool _clienteLetrasMaiusculas;
        /// <summary>
        /// Null when the parameter is missing or not an integer. In that case the ERP order gets no
        /// delivery forecast.
        /// </summary>
        private int? _diasPrevisaoEntrega;
        /// <summary>
        /// Database clock, used instead of the machine clock for the order cut-off, installment due
        /// dates, the delivery forecast and the import date.
        /// </summary>
        private DateTime _dataHoraBD;
        private Logger _log;

        /// <summary>
        /// Raised once at the end of every IntegrarPedidos run with the platform, whether the run
        /// succeeded or an exception was caught.
        /// </summary>
        public event Action<PlataformaIntegradorECommerce> OnFinalizar;

        public PedidoService(IMapper mapper, IMURepository muRepository, IIderisRepository iderisRepository, IParametrizacaoService muParametrizacaoService) : base(mapper, muRepository, iderisRepository)
        {
            _parametrizacaoService = muParametrizacaoService;
        }

        /// <summary>
        /// Replaces the logger on every run, so each run writes to a file named after the current
        /// day (day_month_year, slashes turned into underscores).
        /// </summary>
        private void ConfigurarLog()
        {
            var dataLog = DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "_");

            // Disposes the previous run's logger first so its file handle is released before a new
            // one is opened.
            _log?.Dispose();
            _log = new LoggerConfiguration()
                .WriteTo.File($"{TextHelper.ObterCaminhoLogs()}LogPedido/{dataLog}.txt",
                               fileSizeLimitBytes: 1_073_741_824,
                               outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                               shared: true)
                .CreateLogger();

            // Hands the logger to the base class, whose LogInfo/LogError and GetLogger calls then
            // write to this file.
            SetLogger(_log);
        }

        public void IntegrarPedidos()
        {
            ConfigurarLog();

            // Must be read before ObterParametros, which only demands the "imported" status
            // parameter when this flag is true.
            _atualizarStatus = _iderisRepository.ObterAtualizarStatus();

            LogInfo("");
            LogInfo("Iniciando Integração de Pedidos API " + _iderisRepository.ObterNomePlataformaIntegracao() + "/MU.");

            // Run-level error record. The helper methods below overwrite its Operacao, Codigo and
            // ComandoErro before throwing, so whatever the failing step set is what gets written.
            var muLogErro = new MuLogErroSiteDto
            {
                Codigo = "0",
                Operacao = OperacaoIntegracaoECommerce.VAL.ToString(),
                Objeto = ObjetoIntegracaoECommerce.PEDIDOSITE.ToString(),
                ComandoErro = "IntegrarPedidos"
            };

            try
            {
                // The database time has to be loaded first, because BuscarPedidosIntegrador
                // derives its maximum order date from it.
                ObterDataHoraAtualBD(muLogErro);

                ObterConfiguracaoPlataforma(muLogErro);

                ObterParametros(muLogErro);

                var pedidoTeste = _iderisRepository.ObterTesteImportacaoPedido();
                var marketPlaceTeste = _iderisRepository.ObterMarketPlaceTesteImportacaoPedido();

                var pedidos = BuscarPedidosIntegrador(muLogErro);

                // Test mode: when a test order code is configured, only the first order matching
                // that code is kept. The marketplace must also match unless the test marketplace
                // is empty.
                if (!string.IsNullOrEmpty(pedidoTeste))
                {
                    LogInfo($"Modo teste: importando somente o pedido [{pedidoTeste}] do marketplace [{marketPlaceTeste}].");

                    pedidos = pedidos.Where(p => p.code == pedidoTeste && (string.IsNullOrEmpty(marketPlaceTeste) || p.marketplaceName == marketPlaceTeste)).Take(1).ToList();
                }

                if (pedidos.Count == 0)
                {
                    LogInfo("Não existem pedidos para importar da API " + _iderisRepository.ObterNomePlataformaIntegracao());
                }

                foreach (var pedido in pedidos)
                {
                    // Each order handles its own exceptions inside IntegrarPedido, so one failing
                    // order does not stop the loop.
                    IntegrarPedido(pedido, !string.IsNullOrEmpty(pedidoTeste));
                }

                LogInfo("");
                LogInfo("Processo de importação de pedidos finalizado.");
            }
            catch (ExternalException ex)
            {
                LogError(ex.Message);

                muLogErro.MensagemErro = ex.Message;

                _muRepository.GravarMuLogErroSite(muLogErro);
            }
            catch (Exception ex)
            {
                LogError("Erro Ao Integrar Pedidos API " + _iderisRepository.ObterNomePlataformaIntegracao() + ": " + ex.Message);
            }

            OnFinalizar(_iderisRepository.ObterPlataformaIntegracao());
        }

        /// <summary>
        /// Imports one order from the listing. A failure here is logged against the order code and
        /// written to the MU error log, then the caller moves on to the next order.
        /// </summary>
        private void IntegrarPedido(PedidoIderisDto pedido, bool pedidoTeste)
        {
            var muLogErro = new MuLogErroSiteDto
            {
                Codigo = pedido.code,
                Operacao = OperacaoIntegracaoECommerce.IMP.ToString(),
                Objeto = ObjetoIntegracaoECommerce.PEDIDOSITE.ToString(),
                ComandoErro = "IntegrarPedido"
            };

            try
            {
                LogInfo("");

                // In test mode the order gets a code such as TESTE#123#1. If random numbering is
                // on, the last part is a number from 1 to 99999 instead, which almost always gets
                // past the duplicate check below, so the same test order can be imported again.
                // With the fixed 1, a second test run is skipped as already imported.
                var codigoPedido = pedidoTeste ? $"TESTE#{pedido.code}#{(_iderisRepository.ObterGerarNumeracaoRandomicaPedidoTeste() ? new Random().Next(1, 100000) : 1)}" : pedido.code;

                // Duplicate check against the integration control records. This is what stops
                // re-imports when the same order is still listed under the import status.
                if (PedidoJaImportado(codigoPedido))
                {
                    LogInfo($"Pedido [{codigoPedido}] já importado para o ERP.");
                    return;
                }

                // Orders in a cart are merged into one ERP order. Test mode and orders without a
                // pack id stay on their own.
                var pedidosCarrinho = pedidoTeste || string.IsNullOrEmpty(pedido.orderPackId) ? new List<PedidoIderisDto> { pedido } : ObterPedidosCarrinho(pedido);

                // Listing entries are summaries, so the full detail of each order is fetched by
                // Id. Any failed fetch aborts the whole cart.
                var detalhes = pedidosCarrinho.Select(p => ObterDetalhePedido(p.Id)).ToList();

                if (pedidoTeste)
                {
                    // Puts the test code on the first detail, which ImportarPedido uses as the
                    // merged order, so the test number is what gets mapped, recorded and logged.
                    detalhes[0].code = codigoPedido;
                }

                ImportarPedido(detalhes, pedidoTeste, muLogErro);
            }
            catch (Exception ex)
            {
                LogError($"Erro ao importar pedido [{pedido.code}]: {ex.Message}");

                muLogErro.MensagemErro = ex.Message;

                _muRepository.GravarMuLogErroSite(muLogErro);
            }
        }

        /// <summary>
        /// Merges the cart details into the first one, resolves ERP codes, builds and posts the ERP
        /// order, and then records the import for each cart order. Lookup failures throw before
        /// anything is posted to the ERP.
        /// </summary>
        private void ImportarPedido(List<PedidoDetalhadoIderisDto> detalhes, bool pedidoTeste, MuLogErroSiteDto muLogErro)
        {
            // The first detail becomes the merged order. Its own totals are overwritten below by
            // the sums over all details. For example, freights of 10 and 15 give ValorFrete 25.
            var pedido = detalhes[0];

            LogInfo($"Importando pedido [{string.Join(", ", detalhes.Select(d => d.code))}] do marketplace [{pedido.marketplaceName}].");

            pedido.FormasDePagamento = detalhes.SelectMany(d => d.payments).ToList();
            pedido.ValorFrete = detalhes.Sum(d => d.freightAmount);
            pedido.paidAmount = detalhes.Sum(d => d.paidAmount);
            pedido.discount = detalhes.Sum(d => d.discount);
            pedido.interestAmount = detalhes.Sum(d => d.interestAmount);
            pedido.items = detalhes.SelectMany(d => d.items).ToList();
            // Resolving the city can throw for an unknown state or city. That happens before any
            // ERP call, so the order stays unimported and is retried on a later run.
            pedido.CodigoCidade = ObterCodigoCidade(pedido);

            foreach (var item in pedido.items)
            {
                // Every item needs a product mapped to its SKU. A single unmapped SKU throws and
                // cancels the whole cart.
                item.codeProduct = ObterCodigoProdutoErp(item.sku);
            }

            // MapearPagamento sets CodigoTipoDocumento on each payment as a side effect. It has to
            // run before the document type and installments below are built from those payments.
            var formasPagamento = pedido.FormasDePagamento.Select(p => MapearPagamento(pedido, p)).ToList();

            var pedidoErp = _mapper.Map<PedidoDto>(pedido);
            pedidoErp.OidFilial = _configuracaoPlataforma.OidFilial;
            pedidoErp.CodigoVendedor = _configuracaoPlataforma.CodigoVendedor;
            pedidoErp.OidTpo = _configuracaoPlataforma.OidTpo;
            pedidoErp.Situacao = ((int)SituacaoVenda.AguardandoFaturamento).ToString();
            pedidoErp.OrigemPedido = (int)_iderisRepository.ObterPlataformaIntegracao();
            // The first payment decides the order's payment form and document type. The other
            // payments only show up as installments.
            pedidoErp.codigoFormaPagamento = formasPagamento[0];
            pedidoErp.codigoTipoDocumento = pedido.FormasDePagamento[0].CodigoTipoDocumento;
            pedidoErp.Parcelas = pedido.FormasDePagamento.Select(p => new ParcelaPedidoDto
            {
                IdTipoDocumento = p.CodigoTipoDocumento,
                Valor = p.value,
                QuantidadeParcelasCartao = p.installments,
                ValorParcelasCartao = p.installments > 0 ? p.value / p.installments : p.value,
                Vencimento = p.approved ?? _dataHoraBD
            }).ToList();
            pedidoErp.PrevisaoEntrega = _diasPrevisaoEntrega.HasValue ? _dataHoraBD.AddDays(_diasPrevisaoEntrega.Value) : (DateTime?)null;
            pedidoErp.Transportadora = ObterTransportadora(pedido);

            if (_clienteLetrasMaiusculas)
            {
                pedidoErp.Cliente.Nome = pedidoErp.Cliente.Nome.ToUpper();
            }

            // Throws if the ERP rejects the order. In that case no control record is written and
            // the order is retried on the next run.
            var numeroPedidoErp = GravarPedidoErp(pedidoErp, muLogErro);

            // Runs once per ERP order, not per cart detail. A failed release is logged and does
            // not stop the import.
            LiberarPendencias(numeroPedidoErp, muLogErro);

            // O pedido ERP já foi gravado: a falha de um pedido do carrinho não deixa os demais sem controle de integração.
            foreach (var detalhe in detalhes)
            {
                try
                {
                    GravarControleIntegracao(detalhe, pedidoErp, numeroPedidoErp, muLogErro);

                    GravarMuLogPedidoSite(detalhe, numeroPedidoErp, muLogErro);

                    // Test imports never change the status in the integrator, so the real order
                    // stays in the import status.
                    if (_atualizarStatus && !pedidoTeste)
                    {
                        AtualizarStatusPedidoNoIntegrador(detalhe, muLogErro);
                    }

                    LogInfo($"Pedido [{detalhe.code}] importado com sucesso. PedidoERP: {numeroPedidoErp}");
                }
                catch (Exception ex)
                {
                    LogError($"Erro ao importar pedido [{detalhe.code}]: {ex.Message}");

                    // The shared error record now points at the cart order that failed, not at the
                    // first one.
                    muLogErro.Codigo = detalhe.code;
                    muLogErro.MensagemErro = ex.Message;

                    _muRepository.GravarMuLogErroSite(muLogErro);
                }
            }
        }

        /// <summary>
        /// Pages through the orders with the import status up to the maximum date. The number of
        /// orders collected so far is passed as the offset. The loop stops on an empty page or once
        /// Total is reached. For example, with pages of 100 and Total 250, the offsets are 0, 100
        /// and 200, and the loop ends at 250.
        /// </summary>
        private List<PedidoIderisDto> BuscarPedidosIntegrador(MuLogErroSiteDto muLogErro)
        {
            LogInfo($"Buscando pedidos com status [{_statusPedidoImportar.Description}] na API " + _iderisRepository.ObterNomePlataformaIntegracao());

            var pedidos = new List<PedidoIderisDto>();
            var dataMaxima = _iderisRepository.ObterDataMaximaImportarPedido(_dataHoraBD);
            List<PedidoIderisDto> pagina;
            ResultadoOperacao<ResultadoOperacaoIderis<List<PedidoIderisDto>>> response;

            do
            {
                response = _iderisRepository.ObterPedidosECommerce(_statusPedidoImportar, dataMaxima, pedidos.Count, GetLogger());

                if (response.Status != StatusOperacao.SUCESSO)
                {
                    // The operation is switched to CON so the MU error log records this as a query
                    // failure rather than a validation one.
                    muLogErro.Operacao = OperacaoIntegracaoECommerce.CON.ToString();
                    throw new ExternalException("Erro ao buscar pedidos na API " + _iderisRepository.ObterNomePlataformaIntegracao() + ": " + response.Erro?.Mensagem);
                }

                // A missing result is treated as an empty page, which also ends the loop.
                pagina = response.Resultado?.ObjetoRetorno ?? new List<PedidoIderisDto>();
                pedidos.AddRange(pagina);
            } while (pagina.Count > 0 && pedidos.Count < response.Resultado.Total);

            LogInfo($"Encontrados {pedidos.Count} pedidos para importar.");

            return pedidos;
        }

        /// <summary>
        /// Fetches the other orders of the cart that still have the import status.
        /// </summary>
        private List<PedidoIderisDto> ObterPedidosCarrinho(PedidoIderisDto pedido)
        {
            var response = _iderisRepository.ObterPedidosCarrinhoDeCompra(pedido.orderPackId, pedido.marketplaceName, _statusPedidoImportar, 0, GetLogger());

            if (response.Status != StatusOperacao.SUCESSO || response.Resultado?.ObjetoRetorno == null)
            {
                throw new ExternalException($"Erro ao buscar pedidos do carrinho [{pedido.orderPackId}]: {response.Erro?.Mensagem}");
            }

            // Keeps the triggering order plus any cart orders not yet imported, so a cart that was
            // partly imported before only brings in what is left. Each of the other orders costs
            // one control query.
            return response.Resultado.ObjetoRetorno.Where(p => p.Id == pedido.Id || !PedidoJaImportado(p.code)).ToList();
        }

        private PedidoDetalhadoIderisDto ObterDetalhePedido(int idPedido)
        {
            var response = _iderisRepository.ObterUnicoPedidoECommerce(idPedido, GetLogger());

            if (response.Status != StatusOperacao.SUCESSO || response.Resultado?.ObjetoRetorno == null)
            {
                throw new ExternalException($"Erro ao buscar pedido [{idPedido}] na API {_iderisRepository.ObterNomePlataformaIntegracao()}: {response.Erro?.Mensagem}");
            }

            return response.Resultado.ObjetoRetorno;
        }

        /// <summary>
        /// An order counts as imported when a control record exists for this platform with that
        /// integrator order number. If the lookup itself fails, the method throws instead of
        /// guessing.
        /// </summary>
        private bool PedidoJaImportado(string codigoPedido)
        {
            var response = _muRepository.ObterControleIntegracaoPedidoECommerce(new FiltroControleIntegracaoPedidoECommerceDto
            {
                OidPlataforma = _iderisRepository.ObterOidPlataforma(),
                NumeroPedidoIntegrador = codigoPedido
            });

            if (response.HasError)
            {
                throw new ExternalException($"Erro ao verificar controle de integração do pedido [{codigoPedido}]: {response.Error.UserMessage}");
            }

            return response.Data != null && response.Data.HasEntities;
        }

        /// <summary>
        /// Normalizes the state name (null becomes empty, then trimmed, upper-cased and stripped of
        /// accents) to find the ERP state. The city is then searched within that state, and the
        /// first match is used.
        /// </summary>
        private int ObterCodigoCidade(PedidoDetalhadoIderisDto pedido)
        {
            var dicionarioUF = _muRepository.ObterDicionarioUF();

            if (dicionarioUF == null || !dicionarioUF.TryGetValue(TextHelper.RemoverAcentos((pedido.stateName ?? "").Trim().ToUpper()), out var uf))
            {
                throw new ExternalException($"Estado [{pedido.stateName}] do pedido [{pedido.code}] não encontrado no ERP.");
            }

            var response = _muRepository.ObterCidadesPorEstado(new FiltroCidadeDto { CodigoEstado = uf.Codigo, NomeCidade = pedido.cityName });

            if (response.HasError || response.Data == null || response.Data.Length == 0)
            {
                throw new ExternalException($"Cidade [{pedido.cityName}/{pedido.stateAbbreviation}] do pedido [{pedido.code}] não encontrada no ERP.");
            }

            return response.Data[0].Codigo;
        }

        private string ObterCodigoProdutoErp(string sku)
        {
            var response = _muRepository.ObterProdutoErp(new FiltroProdutoMuDto { OidPlataforma = _iderisRepository.ObterOidPlataforma(), CodigoProdutoIntegrador = sku });

            if (response.HasError || response.Data == null)
            {
                throw new ExternalException($"Produto SKU [{sku}] não encontrado no ERP.");
            }

            return response.Data.CodigoProdutoErp;
        }

        /// <summary>
        /// Picks the ERP payment code for one payment. It also records the installment count and
        /// the document type on the payment, which ImportarPedido reads later.
        /// </summary>
        private int MapearPagamento(PedidoDetalhadoIderisDto pedido, PedidoDetalhadoIderisDto.Payment pagamento)
        {
            pagamento.NumeroParcelasPagamento = pagamento.installments.ToString();

            var planos = _muRepository.ObterMapeamentoPlanoDePagamento(new FiltroMapeamentoPlanoDePagamentoDto
            {
                OidPlataforma = _iderisRepository.ObterOidPlataforma(),
                CodigoMercadoIntegrador = pedido.marketplaceName,
                NomeDocumentoIntegrador = pagamento.type
            });
            // A failed or empty plan lookup is not an error here. The plan is simply null, and
            // IdMercadoERP is then passed as null to the method lookup.
            var plano = planos.HasError ? null : planos.Data?.FirstOrDefault();

            // The marketplace's method setting decides which mapping applies: the payment plan, or
            // the payment form by type and installment count.
            var metodo = _muRepository.ObterMetodoMapeamentoDocumentoECommerce(new FiltroMetodoMapeamentoDocumentoDto { IdMercadoERP = plano?.IdMercadoERP });

            if (metodo.HasError || metodo.Data == null)
            {
                throw new ExternalException($"Erro ao obter método de mapeamento de documentos do marketplace [{pedido.marketplaceName}]: {metodo.Error?.UserMessage}");
            }

            // The plan is used only when the method allows it and a plan was found. Otherwise the
            // code falls through to the payment-form mapping.
            if (metodo.Data.UtilizarPlanoPagamento && plano != null)
            {
                pagamento.CodigoTipoDocumento = plano.OidTipoDocumento;
                return plano.OidPlanoDePagamento;
            }

            if (metodo.Data.UtilizarFormaPagamento)
            {
                // The payment-form mapping is keyed by payment type and number of installments. So
                // 3x and 6x of the same type can map to different ERP forms.
                var formas = _muRepository.ObterMapeamentoFormaPagamentoTipoDocumento(new FiltroMapeamentoFormaPagamentoTipoDocumentoDto
                {
                    OidPlataforma = _iderisRepository.ObterOidPlataforma(),
                    NomeDocumentoIntegrador = pagamento.type,
                    NumeroParcelas = pagamento.installments
                });
                var forma = formas.HasError ? null : formas.Data?.FirstOrDefault();

                if (forma != null)
                {
                    pagamento.CodigoTipoDocumento = forma.OidTipoDocumento;
                    return forma.OidFormaPagamento;
                }
            }

            // Reached when neither mapping applies. The whole order then fails before it is posted
            // to the ERP.
            throw new ExternalException($"Não foi encontrado mapeamento para o pagamento [{pagamento.type}] em {pagamento.installments}x do marketplace [{pedido.marketplaceName}].");
        }

        /// <summary>
        /// Uses the carrier mapped to the marketplace first, then the branch-wide mapping for this
        /// platform. It returns null, meaning the order has no carrier, when neither exists or both
        /// lookups fail.
        /// </summary>
        private TransportadoraPedidoDto ObterTransportadora(PedidoDetalhadoIderisDto pedido)
        {
            var porMercado = _muRepository.ObterMapeamentoTransportadoraPorMercado(new FiltroMapeamentoTransportadoraPorMercadoDto
            {
                OidPlataforma = _iderisRepository.ObterOidPlataforma(),
                CodigoMercadoIntegrador = pedido.marketplaceName
            });
            var mapeamento = porMercado.HasError ? null : porMercado.Data?.Entities?.FirstOrDefault();

            if (mapeamento == null)
            {
                var geral = _muRepository.ObterMapeamentoTransportadora(new FiltroMapeamentoTransportadoraDto
                {
                    OidPlataforma = _iderisRepository.ObterOidPlataforma(),
                    OidFilial = _configuracaoPlataforma.OidFilial
                });
                mapeamento = geral.HasError ? null : geral.Data?.Entities?.FirstOrDefault();
            }

            return mapeamento == null ? null : new TransportadoraPedidoDto { CodigoTransportadora = mapeamento.CodigoTransportadoraNoERP };
        }

        /// <summary>
        /// Posts the order to the ERP and returns the ERP order number.
        /// </summary>
        private int GravarPedidoErp(PedidoDto pedidoErp, MuLogErroSiteDto muLogErro)
        {
            LogInfo($"Gravando pedido [{pedidoErp.NumeroPedidoIntegrador}] no ERP.");

            var response = _muRepository.GravarPedidoApiMU(pedidoErp);

            // An ERP number of 0 counts as a rejection, the same as an API error.
            if (response.HasError || response.Data == null || response.Data.Numero == 0)
            {
                // Stores the request URL and the full order JSON so the rejected call can be
                // inspected in the MU error log.
                muLogErro.ComandoErro = $"POST {response.StringChamadaApi} {JsonConvert.SerializeObject(pedidoErp)}";

                throw new ExternalException($"O ERP recusou o pedido [{pedidoErp.NumeroPedidoIntegrador}]: {response.Error?.UserMessage}");
            }

            LogInfo($"Pedido [{pedidoErp.NumeroPedidoIntegrador}] gravado no ERP com o número {response.Data.Numero}.");

            return response.Data.Numero;
        }

        /// <summary>
        /// Checks the new ERP order for commercial pendencies and, when the parameter allows,
        /// releases them using the configured password.
        /// </summary>
        private void LiberarPendencias(int numeroPedidoErp, MuLogErroSiteDto muLogErro)
        {
            var response = _muRepository.ObterInconsistenciasPedidoERP(new ValidarPendenciasDto { Numero = numeroPedidoErp });
            var inconsistencias = response.Data?.DomainData?.Inconsistencias?.ToList();

            // A failed check and an order without inconsistencies both end here silently.
            if (response.HasError || inconsistencias == null || inconsistencias.Count == 0)
            {
                return;
            }

            if (!_liberarPendenciaComercial)
            {
                LogInfo($"Pedido ERP [{numeroPedidoErp}] possui {inconsistencias.Count} pendência(s) que não serão liberadas.");
                return;
            }

            var liberacao = _muRepository.LiberarPendenciasPedidoERP(new LiberarPendenciasDto { Numero = numeroPedidoErp, Senha = _iderisRepository.ObterSenhaLiberacaoPendenciaComercial(), Inconsistencias = inconsistencias });

            // A release failure goes to the MU error log but is not thrown, so the control records
            // are still written.
            if (liberacao.HasError)
            {
                LogError($"Erro ao liberar pendências do pedido ERP [{numeroPedidoErp}]: {liberacao.Error.UserMessage}");

                muLogErro.ComandoErro = liberacao.StringChamadaApi;
                muLogErro.MensagemErro = liberacao.Error.UserMessage;

                _muRepository.GravarMuLogErroSite(muLogErro);
            }
            else
            {
                LogInfo($"Pendências do pedido ERP [{numeroPedidoErp}] liberadas.");
            }
        }

        /// <summary>
        /// Writes the control record that PedidoJaImportado looks for. Each cart order gets its own
        /// record, all pointing at the same ERP number, and the record includes the JSON that was
        /// sent to the ERP.
        /// </summary>
        private void GravarControleIntegracao(PedidoDetalhadoIderisDto pedido, PedidoDto pedidoErp, int numeroPedidoErp, MuLogErroSiteDto muLogErro)
        {
            var controle = _mapper.Map<ControleIntegracaoPedidoECommerceDto>(pedido);
            controle.OidPlataforma = _iderisRepository.ObterOidPlataforma();
            controle.NumeroPedidoErp = numeroPedidoErp;
            controle.DataImportacao = _dataHoraBD;
            controle.FormasDePagamento = pedido.payments.Select(p =>
            {
                var pagamento = _mapper.Map<ControleIntegracaoPedidoPagamentosDto>(p);
                pagamento.Valor = p.value;
                return pagamento;
            }).ToList();
            controle.JsonCriacaoPedido = JsonConvert.SerializeObject(pedidoErp);

            var response = _muRepository.GravarControleIntegracaoPedidoECommerce(controle, GetLogger());

            if (response.HasError)
            {
                muLogErro.ComandoErro = response.StringChamadaApi;

                throw new ExternalException($"Erro ao gravar controle de integração do pedido [{pedido.code}] (PedidoERP: {numeroPedidoErp}): {response.Error.UserMessage}");
            }
        }

        /// <summary>
        /// Adds an IMP entry to the MU order log, with the integrator status description of the
        /// order.
        /// </summary>
        private void GravarMuLogPedidoSite(PedidoDetalhadoIderisDto pedido, int numeroPedidoErp, MuLogErroSiteDto muLogErro)
        {
            var response = _muRepository.GravarMuLogPedidoSite(new MuLogIntegracaoPedidoDto
            {
                NumeroPedidoIntegrador = pedido.code,
                NumeroPedidoERP = numeroPedidoErp,
                Operacao = OperacaoIntegracaoECommerce.IMP.ToString(),
                Status = pedido.statusDescription
            });

            if (response.HasError)
            {
                muLogErro.ComandoErro = response.StringChamadaApi;

                throw new ExternalException($"Não foi possível gravar MuLogPedidoSite do pedido [{pedido.code}] (PedidoERP: {numeroPedidoErp}): {response.Error.UserMessage}");
            }
        }

        /// <summary>
        /// Moves the order in the integrator to the configured "imported" status. Success is judged
        /// only by the AtualizadoComSucesso flag in the result.
        /// </summary>
        private void AtualizarStatusPedidoNoIntegrador(PedidoDetalhadoIderisDto pedido, MuLogErroSiteDto muLogErro)
        {
            LogInfo($"Atualizando status do pedido [{pedido.code}] para [{_statusPedidoImportado.Description}] no integrador.");

            var response = _iderisRepository.AtualizarStatusPedidoECommerce(new AtualizarStatusPedidoIderisDto
            {
                orderId = pedido.Id,
                statusId = _statusPedidoImportado.Id,
                strId = _statusPedidoImportado.Id.ToString()
            }, GetLogger());

            if (response.Resultado?.ObjetoRetorno == null || !response.Resultado.ObjetoRetorno.AtualizadoComSucesso)
            {
                muLogErro.ComandoErro = $"AtualizarStatusPedidoECommerce: orderId = {pedido.Id}, statusId = {_statusPedidoImportado.Id}";

                throw new ExternalException($"Erro ao atualizar status do pedido [{pedido.code}] na API {_iderisRepository.ObterNomePlataformaIntegracao()}: {response.Erro?.Mensagem}");
            }
        }

        /// <summary>
        /// Loads this run's parameters into fields.
        /// </summary>
        private void ObterParametros(MuLogErroSiteDto muLogErro)
        {
            LogInfo("Obtendo parâmetros de importação de pedidos.");

            var statusImportar = _parametrizacaoService.ObterParametrizacao(ParametrizacaoService.STATUS_PEDIDO_IMPORTAR);
            var statusImportado = _parametrizacaoService.ObterParametrizacao(ParametrizacaoService.NOVO_STATUS_PEDIDO_IMPORTADO);

            // The "imported" status is only required when status updates are on.
            if (statusImportar == null || (_atualizarStatus && statusImportado == null))
            {
                throw new ExternalException("Não foi possível obter parâmetros de status de pedidos a importar/importados. Verifique o LOG pelo objeto 'PARAMETRO' para verificar os erros.");
            }

            // The flags are true only for "S", ignoring case and surrounding spaces. Any other or
            // missing value leaves them false.
            _liberarPendenciaComercial = _parametrizacaoService.ObterParametrizacao(ParametrizacaoService.LIBERAR_PENDENCIA_COMERCIAL)?.Valor?.Trim().ToUpper() == "S";
            _clienteLetrasMaiusculas = _parametrizacaoService.ObterParametrizacao(ParametrizacaoService.CADASTRAR_CLIENTES_COM_LETRAS_MAIUSCULAS)?.Valor?.Trim().ToUpper() == "S";
            _diasPrevisaoEntrega = int.TryParse(_parametrizacaoService.ObterParametrizacao(ParametrizacaoService.DIAS_GERAR_PREVISAO_ENTREGA)?.Valor, out var dias) ? dias : (int?)null;

            // The status catalogue has to be loaded before VerificarExistenciaStatusNoIntegrador,
            // which searches it.
            _listaStatus = _parametrizacaoService.ObterListaStatusIntegradorIderis(false);

            if (_listaStatus == null || _listaStatus.Count == 0)
            {
                throw new ExternalException("Não foram encontrados registros de Status | API " + _iderisRepository.ObterNomePlataformaIntegracao());
            }

            _statusPedidoImportar = VerificarExistenciaStatusNoIntegrador(statusImportar.Valor, ParametrizacaoService.STATUS_PEDIDO_IMPORTAR, muLogErro);

            if (_atualizarStatus)
            {
                _statusPedidoImportado = VerificarExistenciaStatusNoIntegrador(statusImportado.Valor, ParametrizacaoService.NOVO_STATUS_PEDIDO_IMPORTADO, muLogErro);
            }

            LogInfo("Parâmetros de importação de pedidos obtidos com sucesso.");
        }

        /// <summary>
        /// Matches the configured name against the catalogue, ignoring case and surrounding spaces,
        /// and returns the first match.
        /// </summary>
        private StatusPedidoIderisDto VerificarExistenciaStatusNoIntegrador(string nomeStatus, string nomeInternoParametro, MuLogErroSiteDto muLogErro)
        {
            var status = _listaStatus.FirstOrDefault(s => s.Description.Trim().ToUpper() == nomeStatus?.Trim().ToUpper());

            if (status == null)
            {
                var nomeParametro = _parametrizacaoService.ObterNomeParametroMU(nomeInternoParametro);
                // Resets the error record to a run-level validation error, since no order is
                // involved yet.
                muLogErro.Codigo = "0";
                muLogErro.Operacao = OperacaoIntegracaoECommerce.VAL.ToString();

                throw new ExternalException("O valor '" + nomeStatus + "' configurado no parâmetro '" + nomeParametro + "' não existe no cadastro de status do integrador.");
            }

            return status;
        }

        /// <summary>
        /// Wraps any failure in an ExternalException so IntegrarPedidos writes it to the MU error
        /// log, tagged as a validation step.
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
        /// Must succeed before anything else runs, because every date this class computes starts
        /// from _dataHoraBD.
        /// </summary>
        private void ObterDataHoraAtualBD(MuLogErroSiteDto muLogErro)
        {
            var response = _muRepository.ObterDataHoraBancoDeDados();

            if (response.HasError)
            {
                muLogErro.ComandoErro = response.StringChamadaApi;

                throw new ExternalException("Não foi possivel obter DataHora do banco de dados. Mensagem de erro: " + response.Error.UserMessage);
            }

            _dataHoraBD = response.Data;
        }
    }
}
