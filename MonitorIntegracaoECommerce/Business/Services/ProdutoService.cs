/*
 * Copies changed products from the MU API into Ideris one page at a time, then reports the outcome
 * through OnFinalizar. BuscarProdutosErpParaECommerce opens a fresh log, reads the time of the
 * last successful run and pages through the MU repository. Each returned product goes to
 * IntegrarProduto. That method looks up the SKU in the Ideris repository, updates or creates the
 * product and then its ad model, and writes the Ideris id and an integration record back through
 * the MU repository. A failure in one product is recorded by GravarMuLogErro and does not stop the
 * loop, but it makes the run's success flag false.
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
using System.Runtime.InteropServices;

namespace MonitorIntegracaoECommerce.Business.Services
{
    public class ProdutoService : BaseService, IProdutoService
    {
        /// <summary>
        /// Logger owned by this service. ConfigurarLog disposes it and builds a new one on each
        /// run, and also passes it to the base through SetLogger.
        /// </summary>
        private Logger _log;

        /// <summary>
        /// Raised at the end of BuscarProdutosErpParaECommerce with the Ideris platform, the
        /// overall success flag and the time the run started.
        /// </summary>
        public event Action<PlataformaIntegradorECommerce, bool, DateTime> OnFinalizar;

        public ProdutoService(IMapper mapper, IMURepository muRepository, IIderisRepository iderisRepository) : base(mapper, muRepository, iderisRepository)
        {
        }

        private void ConfigurarLog()
        {
            // Gives a day_month_year file name, with the slashes of the dd/MM/yyyy pattern
            // replaced by underscores.
            var dataLog = DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "_");

            // Releases the previous run's logger and its file before a new file is opened, which
            // may be for a different day.
            _log?.Dispose();
            // shared: true lets more than one logger write to the same file.
            _log = new LoggerConfiguration()
                .WriteTo.File($"{TextHelper.ObterCaminhoLogs()}LogProduto/{dataLog}.txt",
                               outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                               shared: true)
                .CreateLogger();

            SetLogger(_log);
        }

        public void BuscarProdutosErpParaECommerce()
        {
            ConfigurarLog();

            // Captured before any work so the event reports when the run began, not when it ended.
            var dataInicioExecucao = DateTime.Now;
            // Starts true and is only ever set to false, so a single failed product or a caught
            // exception marks the whole run unsuccessful.
            var sucesso = true;

            LogInfo("");
            LogInfo("Iniciando integração de produtos API MU/Ideris.");

            try
            {
                // With no recorded successful run, DataAtualizacao stays null and the page log
                // prints "sempre" in place of a date.
                var ultimaExecucaoComSucesso = XmlMonitorIntegracaoECommerce.GetLastSuccessfulExecution("Produto[Ideris]");

                // This one filter object is reused for every page: it starts at page 1 with 50
                // items, and NumeroPagina is incremented in place after each page.
                var parametrosConsulta = new FiltroMuDto
                {
                    OidPlataforma = _iderisRepository.ObterOidPlataforma(),
                    ObjetoIntegracao = ObjetoIntegracaoECommerce.PRODUTO.ToString(),
                    DataAtualizacao = ultimaExecucaoComSucesso?.ToString("yyyy-MM-ddTHH:mm:ss"),
                    NumeroPagina = 1,
                    TamanhoPagina = 50
                };

                ResponseMuDto<PageMessageDto<ProdutoECommerceDto>> respostaConsultarProdutos = null;

                do
                {
                    LogInfo($"Buscando página {parametrosConsulta.NumeroPagina} de produtos alterados desde [{parametrosConsulta.DataAtualizacao ?? "sempre"}].");
                    respostaConsultarProdutos = _muRepository.ObterProdutosErpParaSalvarNoEcommerce(parametrosConsulta, GetLogger());

                    // A page-level MU error throws ExternalException. The catch below logs it with
                    // operation CON and no code, which ends the whole run rather than skipping one
                    // product.
                    if (respostaConsultarProdutos.HasError)
                    {
                        throw new ExternalException($"Erro ao obter produtos da API MU: {respostaConsultarProdutos.Error?.UserMessage}");
                    }

                    // An empty page ends paging even if IsLastPage is false.
                    if (!respostaConsultarProdutos.Data.HasEntities)
                    {
                        break;
                    }

                    foreach (var item in respostaConsultarProdutos.Data.Entities)
                    {
                        // IntegrarProduto is evaluated first, so every product is still attempted
                        // after an earlier failure. Writing sucesso && IntegrarProduto(item) would
                        // short-circuit and skip the remaining products.
                        sucesso = IntegrarProduto(item) && sucesso;
                    }

                    // Paging stops when the response flags its page as last. For example, 120
                    // changed products at 50 per page would be fetched as pages 1, 2 and 3, if
                    // page 3 is flagged last.
                    parametrosConsulta.NumeroPagina++;
                } while (!respostaConsultarProdutos.Data.IsLastPage);

                LogInfo("Concluída integração de produtos API MU/Ideris.");
                LogInfo("");
            }
            catch (ExternalException ex)
            {
                sucesso = false;
                // Page-level MU failures go to both the local log and the MU error log.
                GravarMuLogErro(ex.Message, null, OperacaoIntegracaoECommerce.CON);
            }
            catch (Exception ex)
            {
                sucesso = false;
                // Any other exception is written only to the local log, not to MU.
                LogError($"Erro ao enviar produtos API Ideris: {ex.Message} | {ex.InnerException?.Message}");
            }

            OnFinalizar?.Invoke(PlataformaIntegradorECommerce.Ideris, sucesso, dataInicioExecucao);
        }

        /// <summary>
        /// Sends one product to Ideris and records it in MU. The order is: SKU lookup, product
        /// insert or update, ad model insert or update, Id written back to MU, integration log.
        /// Each failed step throws inside the try, so the method logs the error and returns false
        /// instead of propagating it.
        /// </summary>
        private bool IntegrarProduto(ProdutoECommerceDto item)
        {
            // Starts as CON so that a failure during the SKU lookup is logged with that operation.
            // The branches below switch it to A or I.
            var operacao = OperacaoIntegracaoECommerce.CON;

            try
            {
                var produto = _mapper.Map<ProdutoReturnDto>(item);

                var respostaProdutoIderis = _iderisRepository.ObterProdutoIntegradorPorSku(produto.Sku, GetLogger());
                if (respostaProdutoIderis.Status == StatusOperacao.ERRO)
                {
                    throw new Exception($"Erro ao consultar SKU na API Ideris: {respostaProdutoIderis.Erro?.Mensagem}");
                }

                var produtoIderis = respostaProdutoIderis.Resultado?.ObjetoRetorno;
                ResultadoOperacao<ResultadoOperacaoIderis<int>> respostaProduto;

                // A product found by SKU is updated and keeps its existing Ideris Id. Otherwise it
                // is inserted and takes the Id from the response.
                if (produtoIderis != null)
                {
                    operacao = OperacaoIntegracaoECommerce.A;
                    produto.IdProdutoIntegrador = produtoIderis.Id;
                    respostaProduto = _iderisRepository.AtualizarProdutoECommerce(produto, produtoIderis, GetLogger());
                }
                else
                {
                    operacao = OperacaoIntegracaoECommerce.I;
                    respostaProduto = _iderisRepository.GravarProdutoECommerce(produto, GetLogger());
                    // Read before the status check, so it falls back to 0 when the response
                    // carries no Id. An error status then throws before that 0 is sent to MU.
                    produto.IdProdutoIntegrador = respostaProduto.Resultado?.ObjetoRetorno ?? 0;
                }

                if (respostaProduto.Status == StatusOperacao.ERRO)
                {
                    throw new Exception($"Erro ao enviar SKU para a API Ideris: {respostaProduto.Erro?.Mensagem}");
                }

                var respostaModeloIderis = _iderisRepository.ObterModeloAnuncioPorSku(produto.Sku, GetLogger());
                if (respostaModeloIderis.Status == StatusOperacao.ERRO)
                {
                    throw new Exception($"Erro ao consultar modelo de anúncio na API Ideris: {respostaModeloIderis.Erro?.Mensagem}");
                }

                var modelosIderis = respostaModeloIderis.Resultado?.ObjetoRetorno;
                // A non-empty model list leads to an update. A null list or an empty list both
                // lead to a new model being created.
                var respostaModelo = modelosIderis?.Count > 0
                    ? _iderisRepository.AtualizarModeloAnuncioECommerce(produto, modelosIderis, GetLogger())
                    : _iderisRepository.GravarModeloAnuncioECommerce(produto, GetLogger());

                if (respostaModelo.Status == StatusOperacao.ERRO)
                {
                    throw new Exception($"Erro ao enviar modelo de anúncio para a API Ideris: {respostaModelo.Erro?.Mensagem}");
                }

                // Reached only after both the product and its ad model succeeded. The Ideris Id is
                // stored in MU with IntegradoSite = 1.
                var respostaGravarId = _muRepository.GravarIdProdutoIntegradorApiMU(new GravarIdProdutoIntegradorDto
                {
                    IdProdutoIntegrador = produto.IdProdutoIntegrador,
                    IdProdutoErp = item.IdProdutoErp,
                    CodigoProdutoIntegrador = item.CodigoProdutoIntegrador,
                    IntegradoSite = 1
                });

                if (respostaGravarId.HasError)
                {
                    throw new Exception($"Erro ao gravar Id Ideris [{produto.IdProdutoIntegrador}] na API MU: {respostaGravarId.Error?.UserMessage}");
                }

                var respostaLogIntegracao = _muRepository.GravarMuLogIntegracaoSite(new MuLogIntegracaoSiteDto
                {
                    Objeto = ObjetoIntegracaoECommerce.PRODUTO.ToString(),
                    Codigo = item.CodigoProdutoIntegrador,
                    Operacao = operacao.ToString(),
                    CodigoProdutoIntegrador = item.CodigoProdutoIntegrador
                });

                // A failed integration-log write is only logged and does not turn the product into
                // a failure.
                if (respostaLogIntegracao.HasError)
                {
                    LogError($"Erro ao gravar MuLogIntegracaoSite[Produto - {item.CodigoProdutoIntegrador}]: {respostaLogIntegracao.Error?.UserMessage}");
                }

                LogInfo($"Produto (SKU: {item.CodigoProdutoIntegrador} | Id Ideris: {produto.IdProdutoIntegrador}) integrado com sucesso [{operacao}].");

                return true;
            }
            catch (Exception ex)
            {
                // Every failure inside the try is logged with the SKU and with the operation
                // reached so far: CON, A or I.
                GravarMuLogErro($"Erro ao integrar produto (SKU: [{item.CodigoProdutoIntegrador}]): {ex.Message}", item.CodigoProdutoIntegrador, operacao);

                return false;
            }
        }

        /// <summary>
        /// Writes the message to the local log and also posts it to MU's error log under the
        /// PRODUTO object with a fixed ComandoErro label. codigo is null for page-level errors. A
        /// failure while posting is logged but not rethrown.
        /// </summary>
        private void GravarMuLogErro(string mensagem, string codigo, OperacaoIntegracaoECommerce operacao)
        {
            LogError(mensagem);

            var muLogErroSite = _muRepository.GravarMuLogErroSite(new MuLogErroSiteDto
            {
                Objeto = ObjetoIntegracaoECommerce.PRODUTO.ToString(),
                Codigo = codigo,
                Operacao = operacao.ToString(),
                MensagemErro = mensagem,
                ComandoErro = "BuscarProdutosErpParaECommerce() | ProdutoService.cs"
            });

            if (muLogErroSite.HasError)
            {
                LogError($"Erro ao gravar MuLogErroSite[Produto - {codigo}]: {muLogErroSite.Error?.UserMessage}");
            }
        }
    }
}
