/*
 * Pushes stock quantities from the MU ERP to the Ideris e-commerce API and records each successful
 * push back in MU. SincronizaEstoqueErpParaECommerce opens a fresh daily log file, then pages
 * through MU stock records 500 at a time. For each record it sends the SKU and quantity to Ideris
 * and, only on success, writes an EstoqueArmazemECommerce row through
 * GravarEstoqueArmazemECommerce. A failure for one product is logged and stored as an MU error
 * record without stopping the run, while a failed page query ends the run with one error record.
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
    public class EstoqueService : BaseService, IEstoqueService
    {
        private Logger _log;

        public event Action<PlataformaIntegradorECommerce> OnFinalizar;

        public EstoqueService(IMapper mapper, IMURepository muRepository, IIderisRepository iderisRepository) : base(mapper, muRepository, iderisRepository)
        {
        }

        private void ConfigurarLog()
        {
            // Slashes become underscores because the date is used as a file name, where "/" would
            // be read as a directory separator; this gives one file per day under LogEstoque.
            var dataLog = DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "_");

            // The logger from any previous run is disposed before it is replaced, so its file
            // handle is released.
            _log?.Dispose();
            _log = new LoggerConfiguration()
                .WriteTo.File($"{TextHelper.ObterCaminhoLogs()}LogEstoque/{dataLog}.txt",
                               outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                               shared: true)
                .CreateLogger();

            SetLogger(_log);
        }

        public void SincronizaEstoqueErpParaECommerce()
        {
            ConfigurarLog();

            LogInfo("");
            LogInfo("Iniciando Atualização de Estoque API MU/Ideris.");

            // One error record is built per run and reused: each failure below overwrites Codigo,
            // MensagemErro and Operacao, while ComandoErro keeps the last value assigned to it.
            var muLogErro = new MuLogErroSiteDto
            {
                Objeto = ObjetoIntegracaoECommerce.ESTOQUE.ToString(),
                ComandoErro = $"SincronizacaoEstoqueErpParaECommerce() | EstoqueService.cs"
            };

            try
            {
                // Paging starts at page 1 with 500 records per page; NumeroPagina is the only
                // field changed between requests.
                var parametrosConsulta = new FiltroMuDto
                {
                    OidPlataforma = _iderisRepository.ObterOidPlataforma(),
                    ObjetoIntegracao = ObjetoIntegracaoECommerce.ESTOQUE.ToString(),
                    NumeroPagina = 1,
                    TamanhoPagina = 500,
                    ConsiderarDataUltimaAtualizacaoEstoque = true
                };

                ResponseMuDto<PageMessageDto<EstoqueECommerceDto>> respostaConsultarProdutos = null;

                // The loop ends when MU reports the last page or returns a page without entities
                // (the break below); a page with entities advances NumeroPagina, so the same page
                // is not requested twice.
                do
                {
                    LogInfo($"Buscando página de estoque para sincronização.");
                    respostaConsultarProdutos = _muRepository.ObterEstoqueErpParaSalvarNoEcommerce(parametrosConsulta);

                    // A failed page query aborts the whole run: the API call string and the CON
                    // operation are stored on the error record, and the ExternalException goes to
                    // the outer catch, which persists it.
                    if (respostaConsultarProdutos.HasError)
                    {
                        muLogErro.ComandoErro = respostaConsultarProdutos.StringChamadaApi;
                        muLogErro.Operacao = OperacaoIntegracaoECommerce.CON.ToString();
                        throw new ExternalException(respostaConsultarProdutos.Error.UserMessage);
                    }

                    LogInfo($"Atualizando estoques na API Ideris, Página: {respostaConsultarProdutos.Data.ActualPage}/{respostaConsultarProdutos.Data.PageCount}");

                    if (respostaConsultarProdutos.Data.HasEntities)
                    {
                        foreach (var item in respostaConsultarProdutos.Data.Entities)
                        {
                            // This per-item try keeps one product's failure, including the
                            // exception thrown by GravarEstoqueArmazemECommerce, from stopping the
                            // rest of the page.
                            try
                            {
                                // Ideris identifies the product by SKU, taken from
                                // CodigoProdutoIntegrador; the quantity is explicitly cast to the
                                // int the Ideris DTO takes.
                                var estoqueIderis = new EstoqueIderisAtualizacaoDto
                                {
                                    Sku = item.CodigoProdutoIntegrador,
                                    CurrentStock = (int)item.QuantidadeDisponivelASerIntegrada
                                };
                                var respostaAtualizarEstoque = _iderisRepository.AtualizarEstoqueECommerce(estoqueIderis, GetLogger());

                                if (respostaAtualizarEstoque.Status == StatusOperacao.SUCESSO)
                                {
                                    LogInfo($"Atualização de estoque do produto (Código ERP: {item.CodigoProdutoErp} | Código Integrador: {item.IdProdutoIntegrador}) na API Ideris concluída com sucesso.");

                                    // The MU row is written only after Ideris confirms the update,
                                    // so this method does not record in MU a quantity that Ideris
                                    // rejected.
                                    GravarEstoqueArmazemECommerce(muLogErro, item);

                                    LogInfo($"Atualização de estoque do produto (Código ERP: {item.CodigoProdutoErp} | Código Integrador: {item.IdProdutoIntegrador}) concluída com sucesso no ERP MU.");
                                }
                                else
                                {
                                    // A non-success response is recorded rather than thrown, so it
                                    // goes through the same GravarMuLogErro path as an exception
                                    // but carries the Ideris error message.
                                    string msgError = $"Erro ao Atualizar Estoque (Código ERP: [{item.CodigoProdutoErp}]) : SKU Ideris: [{item.IdProdutoIntegrador}]: " +
                                                      $"{respostaAtualizarEstoque.Erro.Mensagem}";

                                    LogError(msgError);
                                    GravarMuLogErro(muLogErro, msgError, item.IdProdutoIntegrador, item.CodigoProdutoErp);
                                }
                            }
                            catch (Exception ex)
                            {
                                var msgError = $"Erro ao Atualizar Estoque (Produto: [{item.CodigoProdutoErp}]) : [{ex.Message}]";
                                GravarMuLogErro(muLogErro, msgError, item.IdProdutoIntegrador, item.CodigoProdutoErp);
                            }
                        }

                        // The page number is incremented only after a non-empty page; an empty
                        // page exits through the break instead.
                        parametrosConsulta.NumeroPagina++;
                    }
                    else
                    {
                        break;
                    }
                } while (!respostaConsultarProdutos.Data.IsLastPage);

                // Reached only when paging finishes without an escaping exception, so failed runs
                // have no completion lines in the log.
                ConcluirIntegracaoEstoque();
            }
            catch (ExternalException ex)
            {
                // Only query failures are persisted to MU here; other exceptions fall to the next
                // catch and are only logged.
                LogError(ex.Message);

                muLogErro.MensagemErro = ex.Message;
                _muRepository.GravarMuLogErroSite(muLogErro);
            }
            catch (Exception ex)
            {
                var ex2 = new Exception($"Erro Ao Enviar Estoques API Ideris", new Exception(ex.Message));

                LogError($"{ex2.Message}: {ex.Message}");
                ex2.Source = "MonitorIntegracaoECommerce.EstoqueService";
                LogError(ex.Message);
            }

            // Also raised after either catch, so subscribers learn that the run ended whether or
            // not it succeeded.
            OnFinalizar(PlataformaIntegradorECommerce.Ideris);
        }

        /// <summary>
        /// Logs the message, fills the shared error record with the product's integrator id and
        /// operation A, and saves it; a failure to save is only logged, never thrown, so the item
        /// loop continues.
        /// </summary>
        private void GravarMuLogErro(MuLogErroSiteDto muLogErro, string mensagem, int idProdutoIntegrador, string codigoProdutoErp)
        {
            LogError(mensagem);

            muLogErro.Codigo = idProdutoIntegrador.ToString();
            muLogErro.MensagemErro = mensagem;
            muLogErro.Operacao = OperacaoIntegracaoECommerce.A.ToString();
            var muLogErroSite = _muRepository.GravarMuLogErroSite(muLogErro);
            
            if (muLogErroSite.HasError)
            {
                LogError($"Erro ao gravar MuLogErroSite[Estoque - {codigoProdutoErp}]: {muLogErroSite.Error.UserMessage}");
            }
        }

        private void GravarEstoqueArmazemECommerce(MuLogErroSiteDto muLogErro, EstoqueECommerceDto item)
        {
            var estoqueArmazemECommerce = _mapper.Map<EstoqueArmazemECommerceDto>(item);

            LogInfo($"Gravando tabela EstoqueArmazemECommerce para o produto (Código ERP: {item.CodigoProdutoErp} | Id no Integrador: {item.IdProdutoIntegrador}) no ERP MU.");

            var gravarEstoqueArmazemECommerce = _muRepository.GravarEstoqueArmazemECommerce(estoqueArmazemECommerce);
            // Unlike GravarMuLogErro, a save failure here throws after storing the API call
            // string, and the caller's per-item catch turns that into an error record for this
            // product.
            if (gravarEstoqueArmazemECommerce.HasError)
            {
                LogError("Erro ao gravar estoque armazem ECommerce, do Produto código: " + item.CodigoProdutoErp + ": " + gravarEstoqueArmazemECommerce.Error.UserMessage);
                muLogErro.ComandoErro = gravarEstoqueArmazemECommerce.StringChamadaApi;
                throw new Exception(gravarEstoqueArmazemECommerce.Error.UserMessage);
            }

            LogInfo($"EstoqueArmazemECommerce do produto (Código ERP: {item.CodigoProdutoErp} | Id no Integrador: {item.IdProdutoIntegrador}) gravado com sucesso no ERP MU.");
        }

        private void ConcluirIntegracaoEstoque()
        {
            LogInfo("Concluída atualização do estoque de produto API MU/Ideris");
            LogInfo("");
        }
    }
}
