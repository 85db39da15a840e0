/*
 * Wraps a remote e-commerce integration REST API in repository methods that build URLs, turn local
 * product, stock, order and invoice objects into request DTOs, and issue HTTP calls that mostly
 * block on .Result. The constructor sets up AutoMapper and two Serilog file loggers and then logs
 * in right away, so a failed login throws out of construction. The bearer token lives in the
 * shared _token field. GetToken refreshes it on demand, and GetAuthorizationHeader wraps it for
 * the IderisHttpClient-based methods. The generic Get, Post, PostNoResponse and Put helpers use
 * JsonHttpClient and recover from unauthorized or too-many-requests failures by logging in again
 * or sleeping, then retrying once. Configuration values are read once per instance and exposed
 * through small getter methods.
 */
using AutoMapper;
using Flurl;
using Flurl.Http;
using MonitorIntegracaoECommerce.Configuration;
using MonitorIntegracaoECommerce.Enums;
using MonitorIntegracaoECommerce.Helpers;
using MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO;
using Newtonsoft.Json;
using Serilog;
using Serilog.Core;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NullValueHandling = Flurl.NullValueHandling;

namespace MonitorIntegracaoECommerce.Infrastructure.Ideris
{
    /// <summary>
    /// Every method on an instance shares the one _token object. ObterTokenApi replaces its Token
    /// in place, so a refresh made by one call is seen by every later call on the same instance.
    /// </summary>
    public class IderisRepository : IIderisRepository, IRepositoryBase
    {
        /// <summary>
        /// Built from MappingProfileIderis. Only Get, Post and Put use it, to turn the deserialized
        /// result list into IEnumerable&lt;R&gt;.
        /// </summary>
        private Mapper _mapper;
        /// <summary>
        /// Only written by Get, when it hits TooManyRequests. This gives a separate warning file
        /// that records which endpoint was throttled.
        /// </summary>
        private Logger _log;
        /// <summary>
        /// Only ObterTokenApi writes here, so login attempts and failures stay in their own file.
        /// It must exist before the first login.
        /// </summary>
        private Logger _logAutenticacao;
        /// <summary>
        /// Kept with its trailing slash. GetUrlBaseIderis strips that slash for the paths that
        /// start with "/". ObterTokenApi, ObterProdutoIntegradorPorId and
        /// ObterListaProdutosIdSkuIderis concatenate this field directly, so they depend on the
        /// configured value ending in "/".
        /// </summary>
        private readonly string _urlBaseIderis = ConfigurationManager.AppSettings["urlBaseIderis"] ?? "https://apiv3.ideris.com.br/";
        /// <summary>
        /// These appSettings values are read once, when the instance is created, and are null when
        /// the key is missing. The getters below compare them with exact, case-sensitive strings.
        /// </summary>
        private readonly string _atualizarStatusIderis = ConfigurationManager.AppSettings["AtualizarStatusIderis"];
        private readonly string _gerarNumeracaoRandomicaPedidoTeste = ConfigurationManager.AppSettings["GerarNumeracaoRandomicaPedidoTeste"];
        private readonly string _testeImportacaoPedidoIderis = ConfigurationManager.AppSettings["TesteImportacaoNumeroPedidoIderis"];
        private readonly string _marketPlaceTesteImportacaoPedidoIderis = ConfigurationManager.AppSettings["MarketPlaceTesteImportacaoNumeroPedidoIderis"];
        private readonly string _senhaLiberacaoPendenciaComercialIderis = ConfigurationManager.AppSettings["SenhaLiberacaoPendenciaComercialIderis"];
        private readonly string _senhaVendedorIderis = ConfigurationManager.AppSettings["SenhaVendedorIderis"];
        private readonly string _tratarPausaApiIderis = ConfigurationManager.AppSettings["TratarPausaPorLimiteDeRequisicoesAPI"];
        /// <summary>
        /// Parsed by ObterOidPlataforma with Convert.ToInt32. That call returns 0 for a missing
        /// (null) setting and throws FormatException for non-numeric text.
        /// </summary>
        private readonly string _oidIntegradorIderis = ConfigurationManager.AppSettings["OidIntegradorIderis"];
        /// <summary>
        /// Starts with no token. The constructor fills it through ObterTokenApi, and GetToken
        /// replaces it whenever TokenDto.IsValid rejects it.
        /// </summary>
        private TokenDto _token = new TokenDto();

        /// <summary>
        /// The order matters. ConfigurarLog must run before ObterTokenApi, because the login writes
        /// to _logAutenticacao. Any login error is rethrown, so no instance is created when
        /// authentication fails.
        /// </summary>
        public IderisRepository()
        {
            var config = new MapperConfiguration(cfg => cfg.AddProfile<MappingProfileIderis>());
            _mapper = new Mapper(config);
            ConfigurarLog();
            ObterTokenApi();
        }
        /// <summary>
        /// Logs in again when TokenDto.IsValid rejects the current token or when the caller forces
        /// it. It returns the shared _token instance itself, so later refreshes are visible through
        /// the returned reference.
        /// </summary>
        public TokenDto GetToken(bool gerarNovoToken = false)
        {
            if (!_token.IsValid(_token.Token) || gerarNovoToken)
            {
                ObterTokenApi();
            }

            return _token;
        }
        /// <summary>
        /// Removes exactly one trailing slash so that paths such as "/Sku" can be appended without
        /// doubling it. For example, "base/" becomes "base", and then "base/Sku". A value ending in
        /// "//" keeps one slash.
        /// </summary>
        public string GetUrlBaseIderis()
        {
            if (_urlBaseIderis.EndsWith("/"))
            {
                return _urlBaseIderis.Substring(0, _urlBaseIderis.Length - 1);
            }

            return _urlBaseIderis;
        }
        /// <summary>
        /// Goes through GetToken, so building a header may itself trigger a login when the current
        /// token is judged invalid.
        /// </summary>
        public AuthenticationHeaderValue GetAuthorizationHeader()
        {
            return new AuthenticationHeaderValue("Bearer", GetToken().Token);
        }
        private void ConfigurarLog()
        {
            // Slashes become underscores so the date can appear in a file name as dd_MM_yyyy. It
            // is computed once, so a long-lived instance keeps writing to files named after the
            // day it was created.
            string date = DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "_");

            // Once the byte size limit is reached, rollOnFileSizeLimit makes Serilog continue in a
            // new numbered file instead of stopping. retainedFileCountLimit caps how many of these
            // rolled files are kept.
            _log = new LoggerConfiguration()
                    .WriteTo.File(TextHelper.ObterCaminhoLogs() + "LogWarning_" + date + ".txt",
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                    fileSizeLimitBytes: 1073741824,
                    rollOnFileSizeLimit: true,
                    retainedFileCountLimit: 31)
                    .CreateLogger();

            // Uses the same template, size cap and retention as the warning log, but writes to its
            // own file prefix.
            _logAutenticacao = new LoggerConfiguration()
                   .WriteTo.File(TextHelper.ObterCaminhoLogs() + "LogAuth_" + date + ".txt",
                   outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                   fileSizeLimitBytes: 1073741824,
                   rollOnFileSizeLimit: true,
                   retainedFileCountLimit: 31)
                   .CreateLogger();
        }
        /// <summary>
        /// Returns a single page of at most 50 categories, starting at offset. Callers page through
        /// the list by raising offset by 50 until the API returns fewer items. Any exception from
        /// the blocking .Result call arrives wrapped in an AggregateException.
        /// </summary>
        public ResultadoOperacao<ResultadoOperacaoIderis<List<CategoriaIderisDto>>> ObterListaCategorias(int offset = 0, Logger log = null)
        {
            log?.Information("Efetuando busca de Categorias na API Ideris. Aguarde...");

            int limit = 50;
            var url = GetUrlBaseIderis() + "/category/search/";
            url = url
                .SetQueryParam("offset", offset, NullValueHandling.Ignore)
                .SetQueryParam("limit", limit, NullValueHandling.Ignore);

            var result = new IderisHttpClient().GetAsync<List<CategoriaIderisDto>>(url, GetAuthorizationHeader(), log).Result;

            log?.Information("Busca de Categorias na API Ideris efetuada com sucesso!");

            return result;
        }
        /// <summary>
        /// Same paging scheme as ObterListaCategorias: up to 50 brands per call, starting at
        /// offset. The result from IderisHttpClient is returned unchanged.
        /// </summary>
        public ResultadoOperacao<ResultadoOperacaoIderis<List<MarcaIderisDto>>> ObterListaMarcas(int offset = 0, Logger log = null)
        {
            log?.Information("Efetuando busca de Marcas na API Ideris. Aguarde...");

            int limit = 50;
            var url = GetUrlBaseIderis() + "/brand/search";

            url = url
                .SetQueryParam("offset", offset, NullValueHandling.Ignore)
                .SetQueryParam("limit", limit, NullValueHandling.Ignore);

            var result = new IderisHttpClient().GetAsync<List<MarcaIderisDto>>(url, GetAuthorizationHeader(), log).Result;


            log?.Information("Busca de Marcas na API Ideris efetuada com sucesso!");

            return result;
        }
        /// <summary>
        /// Creates a SKU by POSTing a SkuDto built from the local product. The int returned by the
        /// API comes back inside the ResultadoOperacao wrapper.
        /// </summary>
        public ResultadoOperacao<ResultadoOperacaoIderis<int>> GravarProdutoECommerce(ProdutoReturnDto produto, Logger log = null)
        {
            string url = GetUrlBaseIderis() + "/Sku";

            SkuDto skuDto = new SkuDto
            {
                Id = (produto.IdProdutoIntegrador != 0) ? (int?)produto.IdProdutoIntegrador : null,
                Title = produto.Titulo,
                Sku = produto.Sku,
                Thumbnail = produto.CaminhoImagem?.FirstOrDefault(),
                Type = produto.ProdutoComposto?.Count() > 1 ? "COMPOSTO" : "SIMPLES",
                Ean = produto.Ean,
                ProdutoComposto = produto.ProdutoComposto?.Select(x => new ProdutoCompostoIderisDto
                {
                    IdProdutoVinculado = x.IdProdutoVinculado,
                    SkuProdutoVinculado = x.SkuProdutoVinculado,
                    QuantidadeProdutoVinculado = x.QuantidadeProdutoVinculado
                }).ToList(),
                Stocks = new List<StocksProdutoIderisDto>
                {
                    new StocksProdutoIderisDto()
                    {
                        // A new SKU is always sent with one stock entry: warehouse 0 and stock 0.
                        // Real quantities go through AtualizarEstoqueECommerce afterwards.
                        warehouseId = 0,
                        currentStock = 0
                    }
                }
            };

            return new IderisHttpClient().PostAsync<SkuDto, int>(url, skuDto, GetAuthorizationHeader(), log).Result;

        }
        /// <summary>
        /// Updates an existing SKU through PUT on the same /Sku path; the Id in the body selects
        /// the record. Unlike GravarProdutoECommerce, the Id is sent as-is, even when it is 0, and
        /// no thumbnail is set.
        /// </summary>
        public ResultadoOperacao<ResultadoOperacaoIderis<int>> AtualizarProdutoECommerce(ProdutoReturnDto produto, ProdutoIderisSimplesDto produtoIderis, Logger log = null)
        {
            string url = GetUrlBaseIderis() + "/Sku";

            SkuDto skuDto = new SkuDto
            {
                Id = produto.IdProdutoIntegrador,
                Title = produto.Titulo,
                Sku = produto.Sku,
                Type = produto.ProdutoComposto?.Count() > 1 ? "COMPOSTO" : "SIMPLES",
                Ean = produto.Ean,
                ProdutoComposto = produto.ProdutoComposto?.Select(x => new ProdutoCompostoIderisDto
                {
                    IdProdutoVinculado = x.IdProdutoVinculado,
                    SkuProdutoVinculado = x.SkuProdutoVinculado,
                    QuantidadeProdutoVinculado = x.QuantidadeProdutoVinculado
                }).ToList(),
                Stocks = new List<StocksProdutoIderisDto>
                {
                    new StocksProdutoIderisDto()
                    {
                          // Copies warehouse and current stock from the SKU already stored
                          // remotely, so an update does not reset stock. This needs
                          // produtoIderis.Stocks to hold at least one entry; an empty list makes
                          // FirstOrDefault return null and the member access throw.
                          warehouseId = produtoIderis.Stocks.FirstOrDefault().warehouseId,
                          currentStock = produtoIderis.Stocks.FirstOrDefault().currentStock
                    }
                }
            };

            return new IderisHttpClient().PutAsync<SkuDto, int>(url, skuDto, GetAuthorizationHeader(), log).Result;

        }
        /// <summary>
        /// Creates a listing model from the local product and returns the API's string response.
        /// The status is always sent as 1.
        /// </summary>
        public ResultadoOperacao<ResultadoOperacaoIderis<string>> GravarModeloAnuncioECommerce(ProdutoReturnDto produto, Logger log = null)
        {
            string url = GetUrlBaseIderis() + "/listingModel";

            ProdutoIderisDto produtoIderis = new ProdutoIderisDto
            {
                Titulo = produto.Titulo,
                MarcaIdIderis = produto.MarcaId,
                CategoriaIdIderis = produto.CategoriaId,
                DepartamentoIdIderis = produto.DepartamentoId,
                StatusId = 1,
                Tipo = produto.ProdutoComposto?.Count() > 1 ? "COMPOSTO" : "SIMPLES",
                Sku = produto.Sku,
                QuantidadeEstoquePrincipal = produto.QuantidadeEstoquePrincipal,
                DescricaoLonga = produto.DescricaoLonga,
                Modelo = string.IsNullOrEmpty(produto.Modelo) ? null : produto.Modelo,
                Garantia = produto.Garantia,
                Peso = produto.Peso,
                Comprimento = produto.Comprimento,
                Largura = produto.Largura,
                Altura = produto.Altura,
                PesoEmbalagem = produto.PesoEmbalagem,
                ComprimentoEmbalagem = produto.ComprimentoEmbalagem,
                LarguraEmbalagem = produto.LarguraEmbalagem,
                AlturaEmbalagem = produto.AlturaEmbalagem,
                ValorCusto = produto.ValorCusto,
                ValorVenda = produto.ValorVenda,
                Imagem = produto.CaminhoImagem != null ? produto.CaminhoImagem?.Select(x => new ImagemIderisDto() { Url = x })?.ToList() : new List<ImagemIderisDto>(),
            };
            return new IderisHttpClient().PostAsync<ProdutoIderisDto, string>(url, produtoIderis, GetAuthorizationHeader(), log).Result;
        }
        /// <summary>
        /// Updates the first listing model found for the SKU. Its Id, category, images and
        /// technical specifications are taken from that remote record, while every other field
        /// comes from the local product. An update therefore never changes the category or images.
        /// listModelIderis must be non-empty; otherwise FirstOrDefault returns null and the first
        /// member access throws.
        /// </summary>
        public ResultadoOperacao<ResultadoOperacaoIderis<string>> AtualizarModeloAnuncioECommerce(ProdutoReturnDto produto, List<ProdutoIderisDto> listModelIderis, Logger log = null)
        {
            string url = GetUrlBaseIderis() + "/listingModel";

            ProdutoIderisDto produtoIderis = new ProdutoIderisDto
            {
                Id = listModelIderis.FirstOrDefault().Id,
                Titulo = produto.Titulo,
                MarcaIdIderis = produto.MarcaId,
                CategoriaIdIderis = listModelIderis.FirstOrDefault().CategoriaIdIderis,
                DepartamentoIdIderis = produto.DepartamentoId,
                StatusId = 1,
                Tipo = produto.ProdutoComposto?.Count() > 1 ? "COMPOSTO" : "SIMPLES",
                Sku = produto.Sku,
                QuantidadeEstoquePrincipal = produto.QuantidadeEstoquePrincipal,
                DescricaoLonga = produto.DescricaoLonga,
                Modelo = string.IsNullOrEmpty(produto.Modelo) ? null : produto.Modelo,
                Garantia = produto.Garantia,
                Peso = produto.Peso,
                Comprimento = produto.Comprimento,
                Largura = produto.Largura,
                Altura = produto.Altura,
                PesoEmbalagem = produto.PesoEmbalagem,
                ComprimentoEmbalagem = produto.ComprimentoEmbalagem,
                LarguraEmbalagem = produto.LarguraEmbalagem,
                AlturaEmbalagem = produto.AlturaEmbalagem,
                ValorCusto = produto.ValorCusto,
                ValorVenda = produto.ValorVenda,
                Imagem = listModelIderis.FirstOrDefault().Imagem,
                EspecificacoesTecnicas = listModelIderis.FirstOrDefault().EspecificacoesTecnicas,
            };
            return new IderisHttpClient().PutAsync<ProdutoIderisDto, string>(url, produtoIderis, GetAuthorizationHeader(), log).Result;
        }
        /// <summary>
        /// Sets the stock of one SKU through PUT /sku/stock. The SKU and quantity are logged before
        /// the call so a failed update can be traced.
        /// </summary>
        public ResultadoOperacao<ResultadoOperacaoIderis<bool>> AtualizarEstoqueECommerce(EstoqueIderisAtualizacaoDto input, Logger log = null)
        {
            string url = GetUrlBaseIderis() + "/sku/stock";
            log?.Information($"Enviando requisição para a API Ideris [{url}]. Atualização de estoque produto SKU [{input.Sku}] | Quantidade: [{input.CurrentStock}].");

            return new IderisHttpClient().PutAsync<EstoqueIderisAtualizacaoDto, bool>(url, input, GetAuthorizationHeader(), log).Result;
        }
        /// <summary>
        /// Logs in and stores the response body, read as a plain string, in the shared _token. Both
        /// the request and the body read block with Wait. Any failure, including a non-success
        /// status that Flurl reports as an exception, is logged to the authentication file and
        /// rethrown, and the previous token stays in place.
        /// </summary>
        public void ObterTokenApi()
        {
            try
            {
                _logAutenticacao.Information("Efetuando autenticação API Ideris. Aguarde...");

                string apiKey = ConfigurationManager.AppSettings["LoginTokenIderis"];
                // Concatenated without a separator, so this relies on _urlBaseIderis ending in
                // "/".
                var resource = _urlBaseIderis + "login";
                // The key is wrapped in double quotes so the body is a JSON string literal rather
                // than a bare value.
                var task = resource
                            .WithHeader("Content-Type", "text/json")
                            .WithHeader("accept", "*/*")
                            .PostAsync(new StringContent("\"" + apiKey + "\"", Encoding.UTF8, "text/json"));

                task.Wait();
                var resultTask = task.Result.GetStringAsync();
                resultTask.Wait();
                _token.Token = resultTask.Result;

                _logAutenticacao.Information("Autenticação API Ideris efetuada com sucesso!");
            }
            catch (Exception ex)
            {
                // Only the URL and the exception message are logged; the configured key is never
                // written to the log.
                _logAutenticacao.Error("Ocorreu um problema na autenticação da API Ideris. Verifique se o LoginToken está correto e válido e/ou realize um teste de autenticação em outra ferramenta. Chamada API Ideris: " 
                    + _urlBaseIderis + "login | Erro: " + ex.Message);

                throw ex;
            }
        }
        /// <summary>
        /// Generic paged GET. It deserializes an IderisResultDto holding a list of T, maps that
        /// list to R and derives the paging fields. Errors from the blocking call come out as an
        /// AggregateException and are handled one inner exception at a time. Unauthorized means log
        /// in again and retry once. TooManyRequests means an optional 60-second wait and one retry.
        /// BadRequest is rethrown with the endpoint appended. Any other inner exception is raised
        /// again by Handle.
        /// </summary>
        public IderisResponseReturnDto<R> Get<R, T>(string endPoint, int numeroPagina = 1, JsonRetorno jsonRetorno = null, bool integracaoPedido = false, Logger log = null)
        {
            // Reads _token directly, so no validity check runs before the first attempt. The
            // single-argument constructor puts the token in the scheme slot, which makes the token
            // itself the whole Authorization value, unlike the Bearer form from
            // GetAuthorizationHeader.
            var authHeader = new AuthenticationHeaderValue(_token.Token);
            IderisResultDto<List<T>> iderisResult = null;
            var result = new IderisResponseReturnDto<R>();

            try
            {
                // jsonRetorno is handed through to JsonHttpClient and read again when the result
                // is built, which lets callers see the raw response text.
                iderisResult = JsonHttpClient.GetAsync<IderisResultDto<List<T>>>(new Uri(endPoint), "application/json", authHeader, jsonRetorno, null, log, "Ideris").Result;

            }
            catch (AggregateException ex)
            {
                if (log != null)
                {
                    log.Information("Json retorno: " + (jsonRetorno != null ? jsonRetorno.Json : string.Empty));
                    log.Error($"[AggregateException] : {ex.Message}");
                }

                // In AggregateException.Handle, returning true marks an inner exception as
                // handled. An exception thrown inside the predicate escapes at once. Inner
                // exceptions for which the predicate returns false are rethrown together in a new
                // AggregateException once every one has been checked.
                ex.Handle((inner) =>
                {
                    // The token has been rejected: log in again, rebuild the header and retry
                    // once. If the retry fails, a BadRequest is rethrown as-is and anything else
                    // rethrows the retry's AggregateException, so this branch never returns false.
                    if (inner is UnauthorizedAccessException)
                    {
                        ObterTokenApi();
                        authHeader = new AuthenticationHeaderValue(_token.Token);
                        try
                        {
                            iderisResult = JsonHttpClient.GetAsync<IderisResultDto<List<T>>>(new Uri(endPoint), "application/json", authHeader, jsonRetorno, null, log, "Ideris").Result;

                            return true;
                        }
                        catch (AggregateException e)
                        {
                            e.Handle((x) =>
                            {
                                if (x is BadRequestException badRequestException)
                                {
                                    log.Error("[1a tentativa] - BadRequest: " + badRequestException.Message);
                                    throw badRequestException;
                                }

                                log.Error("[1a tentativa] - Exception: " + e.Message);
                                throw e;
                            });
                        }
                    }

                    // Throttled: always record the endpoint in the warning file. The retry reuses
                    // authHeader, which still holds the token the first attempt used.
                    if (inner is TooManyRequestsException)
                    {
                        _log.Warning("[TooManyRequests] - [Integrando Pedidos: " + integracaoPedido + "] = endPoint[" + endPoint + "]");

                        if (log != null)
                        {
                            log.Error("[1a tentativa] - TooManyRequests.");
                        }

                        // During order integration there is no wait, so the single retry is
                        // immediate. Every other caller sleeps 60 seconds and blocks the calling
                        // thread.
                        if (!integracaoPedido)
                        {
                            Thread.Sleep(60000);
                        }

                        try
                        {
                            iderisResult = JsonHttpClient.GetAsync<IderisResultDto<List<T>>>(new Uri(endPoint), "application/json", authHeader, jsonRetorno, null, log, "Ideris").Result;

                            return true;
                        }
                        catch (AggregateException e)
                        {
                            if (log != null)
                            {
                                log.Information("[2a tentativa] - Json retorno: " + (jsonRetorno != null ? jsonRetorno.Json : string.Empty));

                            }

                            e.Handle((x) =>
                            {
                                if (x is BadRequestException badRequestException)
                                {
                                    if (log != null)
                                    {
                                        log.Error("[2a tentativa] - BadRequest: " + badRequestException.Message);
                                    }

                                    throw badRequestException;
                                }

                                if (log != null)
                                {
                                    log.Error("[2a tentativa] - Exception: " + e.Message);
                                }

                                throw e;
                            });
                        }
                    }

                    // A BadRequest on the first attempt is rethrown with the endpoint added to its
                    // message and the original kept as the inner exception.
                    if (inner is BadRequestException badRequestPrimeiraException)
                    {
                        throw new BadRequestException(badRequestPrimeiraException.Message + " | [API Ideris] [GET] - " + endPoint, inner);
                    }

                    // Any other inner exception is left unhandled, so Handle raises it again
                    // inside a new AggregateException.
                    return false;
                });

            }
            catch (Exception ex)
            {
                if (log != null)
                {
                    log.Information("Json retorno: " + (jsonRetorno != null ? jsonRetorno.Json : string.Empty));
                    log.Error($"[Exception] : {ex.Message}");
                }

                throw ex;
            }

            // This point is reached only when the first call or a retry succeeded, so iderisResult
            // is set. paging must be present, and its Limit must not be zero, or the decimal
            // division throws.
            result.Entities = _mapper.Map<IEnumerable<R>>(iderisResult.result);
            result.ActualPage = numeroPagina;
            // Rounds up to whole pages. For example, Total 120 with Limit 50 gives 2.4, which
            // becomes 3 pages, and Total 0 gives 0 pages.
            result.PageCount = (int)Math.Ceiling(Convert.ToDecimal(iderisResult.paging.Total) / Convert.ToDecimal(iderisResult.paging.Limit));
            // With 0 pages the request counts as the last page. Otherwise only an exact match
            // counts: page 3 of 3 is last, while page 4 of 3 is not.
            result.IsLastPage = result.PageCount == 0 || result.ActualPage == result.PageCount;
            result.PageSize = iderisResult.paging.Limit;
            result.RowsCount = iderisResult.paging.Total;
            result.StartIndex = 0;
            result.StringChamadaApi = "[API Ideris] [GET] - " + endPoint;

            // The raw JSON is copied only when something was captured, so JsonRetornoApi stays
            // unset for callers that passed no JsonRetorno.
            if (jsonRetorno != null && !string.IsNullOrEmpty(jsonRetorno.Json))
            {
                result.JsonRetornoApi = jsonRetorno.Json;
            }

            return result;
        }
        /// <summary>
        /// Generic POST that reads back an IderisResultDto holding a list of R. Unauthorized means
        /// log in again and retry once, and any failure of that retry escapes Handle directly.
        /// TooManyRequests means sleep 61 seconds and retry once. BadRequest is logged and
        /// rethrown. Other inner exceptions are raised again by Handle. There is no catch for
        /// non-aggregate exceptions, so those propagate unchanged.
        /// </summary>
        public IderisResponseReturnDto<R> Post<R, T>(string endPoint, T data, int numeroPagina, Logger log = null)
        {
            var authHeader = new AuthenticationHeaderValue(_token.Token);
            IderisResultDto<List<R>> iderisResult = null;
            var result = new IderisResponseReturnDto<R>();

            try
            {
                if (log != null)
                {
                    // This serialization only feeds the log, and its failure is logged and
                    // swallowed. The request itself is sent with data, not with this string.
                    try
                    {
                        log.Information("Endpoint Ideris: " + endPoint);
                        log.Information("");
                        log.Information("Serializando Obejto para Json.");
                        var dadoSerializado = JsonConvert.SerializeObject(data);
                        log.Information("");
                        log.Information("Json envio: " + dadoSerializado);

                    }
                    catch (Exception ex)
                    {
                        log.Information("");
                        log.Error("Erro ao serialziar JSON: " + ex.Message);
                    }
                }

                iderisResult = JsonHttpClient.PostAsync<T, IderisResultDto<List<R>>>(new Uri(endPoint), data, "application/json", authHeader, null, log).Result;
            }
            catch (AggregateException ex)
            {
                ex.Handle((inner) =>
                {
                    if (inner is UnauthorizedAccessException)
                    {
                        if (log != null)
                        {
                            log.Information("Obtendo novo Token.");
                        }

                        ObterTokenApi();
                        authHeader = new AuthenticationHeaderValue(_token.Token);
                        iderisResult = JsonHttpClient.PostAsync<T, IderisResultDto<List<R>>>(new Uri(endPoint), data, "application/json", authHeader, null, log).Result;

                        return true;
                    }

                    if (inner is TooManyRequestsException)
                    {
                        if (log != null)
                        {
                            log.Information("Aguardando temporizador do limite de requisições.");
                        }

                        // Blocks the calling thread for 61 seconds before the single retry, which
                        // keeps the header from the first attempt.
                        Thread.Sleep(1000 * 61);

                        if (log != null)
                        {
                            log.Information("Tentando enviar novamente.");
                        }

                        try
                        {
                            iderisResult = JsonHttpClient.PostAsync<T, IderisResultDto<List<R>>>(new Uri(endPoint), data, "application/json", authHeader, null, log).Result;

                            return true;
                        }
                        catch (AggregateException e)
                        {
                            e.Handle((y) =>
                            {
                                if (y is BadRequestException badRequestException)
                                {
                                    if (log != null)
                                    {
                                        log.Error("Erro ao tentar reenviar [BadRequest]: " + e.Message);
                                    }

                                    // A BadRequest on the retry becomes a new BadRequestException
                                    // carrying the AggregateException's message, without the
                                    // original as an inner exception.
                                    throw new BadRequestException(e.Message);
                                }

                                if (log != null)
                                {
                                    log.Error("Erro ao tentar reenviar: " + e.Message);
                                }

                                throw e;
                            });
                        }
                    }

                    if (inner is BadRequestException badRequestInnerException)
                    {
                        if (log != null)
                        {
                            log.Error("[Inner - BadRequest]: " + badRequestInnerException.Message);
                        }
                        
                        throw badRequestInnerException;
                    }

                    return false;
                });
            }

            // Unlike Get, a missing paging block is tolerated: PageCount, PageSize and RowsCount
            // all become 0.
            result.Entities = _mapper.Map<IEnumerable<R>>(iderisResult.result);
            result.ActualPage = numeroPagina;
            result.PageCount = iderisResult.paging != null ? (int)Math.Ceiling(Convert.ToDecimal(iderisResult.paging.Total) / Convert.ToDecimal(iderisResult.paging.Limit)) : 0;
            // There is no zero-page shortcut here. With no paging and numeroPagina 1, PageCount is
            // 0 and IsLastPage is false; it is true only when numeroPagina equals the computed
            // count.
            result.IsLastPage = result.ActualPage == result.PageCount;
            result.PageSize = iderisResult.paging != null ? iderisResult.paging.Limit : 0;
            result.RowsCount = iderisResult.paging != null ? iderisResult.paging.Total : 0;
            result.StartIndex = 0;
            result.StringChamadaApi = "[API Ideris] [POST] - " + endPoint;

            return result;
        }
        /// <summary>
        /// POST whose response body is discarded. Request logging and the unauthorized and
        /// too-many-requests retries follow Post. In addition, an HttpRequestException is read as a
        /// marketplace error and turned into a plain Exception whose message carries the
        /// marketplace status code and text.
        /// </summary>
        public void PostNoResponse<T>(string endPoint, T data, Logger log = null)
        {
            var authHeader = new AuthenticationHeaderValue(_token.Token);

            try
            {
                if (log != null)
                {
                    try
                    {
                        log.Information("Endpoint Ideris: " + endPoint);
                        log.Information("");
                        log.Information("Serializando Obejto para Json.");
                        var dadoSerializado = JsonConvert.SerializeObject(data);
                        log.Information("");
                        log.Information("Json envio: " + dadoSerializado);

                    }
                    catch (Exception ex)
                    {
                        log.Information("");
                        log.Error("Erro ao serialziar JSON: " + ex.Message);
                    }
                }

                // The NoEnsure variant is used so that error details can come back through
                // HttpRequestException, which the handler below reads.
                var iderisResult = JsonHttpClient.PostAsyncNoEnsure<T>(new Uri(endPoint), data, "application/json", authHeader, log).Result;
            }
            catch (AggregateException ex)
            {
                ex.Handle((inner) =>
                {
                    if (inner is UnauthorizedAccessException)
                    {

                        ObterTokenApi();
                        authHeader = new AuthenticationHeaderValue(_token.Token);
                        var iderisResult = JsonHttpClient.PostAsyncNoEnsure<T>(new Uri(endPoint), data, "application/json", authHeader, log).Result;

                        return true;
                    }

                    if (inner is TooManyRequestsException)
                    {
                        // Same 61-second blocking wait as Post. The retry's own exceptions are not
                        // caught here, so they escape Handle directly.
                        Thread.Sleep(1000 * 61);
                        var iderisResult = JsonHttpClient.PostAsyncNoEnsure<T>(new Uri(endPoint), data, "application/json", authHeader, log).Result;

                        return true;
                    }

                    HttpRequestException erroNf = inner as HttpRequestException;

                    if (erroNf != null)
                    {
                        // The exception message must be JSON in the MultiStatusIderisDto shape;
                        // unknown members and nulls are ignored. If the message is not valid JSON,
                        // DeserializeObject throws, and that exception escapes in place of the
                        // marketplace message.
                        MultiStatusIderisDto NfeErroMultiStatus = JsonConvert.DeserializeObject<MultiStatusIderisDto>(erroNf.Message, new JsonSerializerSettings
                        {
                            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
                            MissingMemberHandling = MissingMemberHandling.Ignore
                        });

                        throw new Exception("Erro enviar nota MarketPlace: [StatusCodeMarketplace: " + NfeErroMultiStatus.StatusCodeMarketplace + " | MensagemMarketplace: " + NfeErroMultiStatus.MensagemMarketplace + "].");
                    }

                    BadRequestException badRequest = inner as BadRequestException;

                    if (badRequest != null)
                    {
                        throw badRequest;
                    }

                    return false;
                });
            }
        }
        /// <summary>
        /// Generic PUT. Recovery follows Post: log in again or wait 61 seconds, then retry once,
        /// and rethrow a BadRequest. The result is always reported as one complete page, and the
        /// row count comes from paging.Count rather than Total.
        /// </summary>
        public IderisResponseReturnDto<R> Put<R, T>(string endPoint, T data, int numeroPagina, Logger log = null)
        {
            var authHeader = new AuthenticationHeaderValue(_token.Token);
            IderisResultDto<List<R>> iderisResult = null;
            var result = new IderisResponseReturnDto<R>();

            try
            {
                iderisResult = JsonHttpClient.PutAsync<T, IderisResultDto<List<R>>>(new Uri(endPoint), data, "application/json", authHeader, log).Result;
                if (log != null)
                {
                    // Logs whatever ToString returns for the result; for a List this is its type
                    // name rather than its items.
                    log.Information(iderisResult?.result?.ToString());
                }
            }
            catch (AggregateException ex)
            {
                ex.Handle((inner) =>
                {
                    // The retry below passes a null logger to JsonHttpClient, so only the messages
                    // written here appear in the caller's log.
                    if (inner is UnauthorizedAccessException)
                    {
                        if (log != null)
                        {
                            log.Information("Token expirando. Refazendo operação.");
                        }

                        ObterTokenApi();
                        authHeader = new AuthenticationHeaderValue(_token.Token);
                        try
                        {
                            //Refazemos a operação
                            iderisResult = JsonHttpClient.PutAsync<T, IderisResultDto<List<R>>>(new Uri(endPoint), data, "application/json", authHeader, null).Result;
                            if (log != null)
                            {
                                log.Information(iderisResult?.result?.ToString());
                            }

                            return true;
                        }
                        catch (AggregateException e)
                        {
                            if (log != null)
                            {
                                log.Error("Erro: " + e.Message);
                            }

                            e.Handle((x) =>
                            {
                                if (x is BadRequestException badRequestException)
                                {
                                    throw badRequestException;
                                }

                                throw e;
                            });
                        }
                    }

                    if (inner is TooManyRequestsException)
                    {
                        // Sleeps 61 seconds first and only then logs the limit message, followed
                        // by one retry that still uses the original header.
                        Thread.Sleep(1000 * 61);

                        try
                        {
                            if (log != null)
                            {
                                log.Error("Limite máximo de tentativas por minuto atingida.");
                            }

                            //Refazemos a operação
                            iderisResult = JsonHttpClient.PutAsync<T, IderisResultDto<List<R>>>(new Uri(endPoint), data, "application/json", authHeader, null).Result;

                            return true;
                        }
                        catch (AggregateException e)
                        {
                            e.Handle((x) =>
                            {
                                if (x is BadRequestException badRequestException)
                                {
                                    throw badRequestException;
                                }

                                throw e;
                            });
                        }
                    }

                    if (inner is BadRequestException badRequestInnerException)
                    {
                        if (log != null)
                        {
                            log.Error("Erro: " + badRequestInnerException.Message);
                        }

                        throw badRequestInnerException;
                    }

                    return false;
                });
            }

            // paging must be present, since RowsCount reads paging.Count without a null check.
            result.Entities = _mapper.Map<IEnumerable<R>>(iderisResult.result);
            result.ActualPage = numeroPagina;
            // PUT results are never paged, so the page fields are fixed at a single page of size
            // 1.
            result.PageCount = 1;
            result.IsLastPage = true;
            result.PageSize = 1;
            result.RowsCount = iderisResult.paging.Count;
            result.StartIndex = 0;
            result.StringChamadaApi = "[API Ideris] [PUT] - " + endPoint;

            return result;
        }
        /// <summary>
        /// Test helper that creates categories "CategoriaTeste20" through "CategoriaTeste299",
        /// which is 280 POSTs, and prints each returned description. After every 10 posts it waits
        /// 60 seconds, so the run makes 28 pauses, including one after the last batch. It uses its
        /// own fixed endpoint rather than _urlBaseIderis, and the raw-token header from _token.
        /// </summary>
        public async Task GerarCategoriasTeste()
        {
            var authHeader = new AuthenticationHeaderValue(_token.Token);

            string endpoint = "http://api.ideris.com.br/Categoria";

            var qtdInserida = 0;
            for (int i = 20; i < 300; i++)
            {
                CategoriaIderisDto data = new CategoriaIderisDto
                {
                    Descricao = "CategoriaTeste" + i.ToString(),
                };
                // The body handed over is the JSON string already produced by SerializeObject,
                // typed as object, rather than the DTO itself.
                var result = await JsonHttpClient.PostAsync<object, CategoriaIderisDto>(new Uri(endpoint), JsonConvert.SerializeObject(data), "application/json", authHeader, null, null);
                Console.WriteLine(result.Descricao);
                qtdInserida++;
                if (qtdInserida == 10)
                {
                    qtdInserida = 0;
                    await Task.Delay(1000 * 60);
                }
            }
        }
        /// <summary>
        /// The SKU is percent-encoded so characters such as "/" or a space cannot change the path;
        /// for example, "A/B 1" becomes "A%2FB%201".
        /// </summary>
        public ResultadoOperacao<ResultadoOperacaoIderis<ProdutoIderisSimplesDto>> ObterProdutoIntegradorPorSku(string sku, Logger log = null)
        {
            string url = GetUrlBaseIderis() + "/sku/code/" + Uri.EscapeDataString(sku);

            return new IderisHttpClient().GetAsync<ProdutoIderisSimplesDto>(url, GetAuthorizationHeader(), log, true).Result;
        }
        public ResultadoOperacao<ResultadoOperacaoIderis<List<ProdutoIderisDto>>> ObterModeloAnuncioPorSku(string sku, Logger log = null)
        {
            // The query string is built by hand, so the SKU is escaped here rather than by Flurl's
            // SetQueryParam.
            string url = GetUrlBaseIderis() + "/listingModel/search?sku=" + Uri.EscapeDataString(sku);

            return new IderisHttpClient().GetAsync<List<ProdutoIderisDto>>(url, GetAuthorizationHeader(), log).Result;
        }
        /// <summary>
        /// Fetches one product through the generic Get, which reads the response as a list of
        /// ProdutoIderisSimplesDto and maps it to ProdutoReturnDto. A fresh JsonRetorno is passed
        /// so the raw response text can be logged afterwards. The endpoint is built from
        /// _urlBaseIderis directly and needs its trailing slash.
        /// </summary>
        public IderisResponseReturnDto<ProdutoReturnDto> ObterProdutoIntegradorPorId(int idProduto, Logger log = null)
        {
            var endPoint = _urlBaseIderis + $"Produto/{idProduto}";

            if (log != null)
            {
                log.Information("Chamada na API Ideris: " + endPoint);
            }

            JsonRetorno jsonRetorno = new JsonRetorno();

            var iderisResult = Get<ProdutoReturnDto, ProdutoIderisSimplesDto>(endPoint, jsonRetorno: jsonRetorno, log: log);

            if (log != null)
            {
                if (!string.IsNullOrEmpty(iderisResult.JsonRetornoApi))
                {
                    log.Information("Json retorno: " + iderisResult.JsonRetornoApi);
                }
            }

            return iderisResult;
        }
        public IderisResponseReturnDto<ProdutoIderisSimplesDto> ObterListaProdutosIdSkuIderis(int numeroPagina)
        {
            // Pages are 1-based and 50 rows long: page 1 gives offset 0 and page 3 gives offset
            // 100.
            var endPoint = _urlBaseIderis + $"Produto?offset={(numeroPagina - 1) * 50}&limit=50";
            return Get<ProdutoIderisSimplesDto, ProdutoIderisSimplesDto>(endPoint, numeroPagina);
        }
        /// <summary>
        /// Returns 0 when OidIntegradorIderis is missing, and throws when the setting is not
        /// numeric.
        /// </summary>
        public int ObterOidPlataforma()
        {
            return Convert.ToInt32(_oidIntegradorIderis);
        }
        public string ObterNomePlataformaIntegracao()
        {
            // Returns the enum member's name, as produced by ToString.
            return PlataformaIntegradorECommerce.Ideris.ToString();
        }
        /// <summary>
        /// Searches one page of up to 50 orders with the given status. The window starts at the
        /// configured minimum date and ends at dataMaxima, which ObterDataMaximaImportarPedido can
        /// supply. A configured minimum date must pass TextHelper.VerificarDataValida or the method
        /// throws before any request is made. The try/catch around that check rethrows unchanged.
        /// </summary>
        public ResultadoOperacao<ResultadoOperacaoIderis<List<PedidoIderisDto>>> ObterPedidosECommerce(StatusPedidoIderisDto statusPedidoIderis, DateTime? dataMaxima = null, int offset = 0, Logger log = null)
        {
            if (log != null)
            {
                log.Information($"Obtendo pedidos candidatos com status {statusPedidoIderis.Description}. Aguarde...");
            }

            string dataMinima = ConfigurationManager.AppSettings["DataMinimaImportarPedidoIderis"];
            int limit = 50;

            if (!string.IsNullOrWhiteSpace(dataMinima))
            {
                try
                {
                    if (!TextHelper.VerificarDataValida(dataMinima))
                    {
                        throw new Exception("Valor inválido para o parâmetro 'DataMinimaImportarPedidoIderis' do arquivo de configuração.");
                    }
                }
                catch (Exception)
                {
                    throw;
                }

            }

            var url = GetUrlBaseIderis() + "/order/search/";
            url = url
                .SetQueryParam("statusId", statusPedidoIderis.Id, NullValueHandling.Ignore)
                .SetQueryParam("limit", limit, NullValueHandling.Ignore)
                .SetQueryParam("offset", offset, NullValueHandling.Ignore)
                .SetQueryParam("startDate", dataMinima, NullValueHandling.Ignore)
                .SetQueryParam("endDate", dataMaxima.HasValue ? dataMaxima.Value.ToString("yyyy-MM-ddTHH:mm:ss") : null, NullValueHandling.Ignore);

            var result = new IderisHttpClient().GetAsync<List<PedidoIderisDto>>(url, GetAuthorizationHeader(), log).Result;

            if (log != null)
            {
                log.Information("Busca de pedidos candidatos efetuada com sucesso!");
            }

            return result;
        }
        /// <summary>
        /// Lists the orders of one shopping cart (orderPackId) on one marketplace, filtered by
        /// status, 50 per page from offset. orderPackId and marketplace are set without the
        /// explicit Ignore handling used for the other parameters.
        /// </summary>
        public ResultadoOperacao<ResultadoOperacaoIderis<List<PedidoIderisDto>>> ObterPedidosCarrinhoDeCompra(string codigoCarrinhoCompra, string marketplace, StatusPedidoIderisDto statusPedido, int offset = 0, Logger log = null)
        {
            if (log != null)
            {
                log.Information("Obtendo pedidos do carrinho " + codigoCarrinhoCompra + ". Aguarde...");
            }

            int limit = 50;

            string url = GetUrlBaseIderis() + "/order/search";
            url = url
                .SetQueryParam("orderPackId", codigoCarrinhoCompra)
                .SetQueryParam("marketplace", marketplace)
                .SetQueryParam("statusId", statusPedido.Id, NullValueHandling.Ignore)
                .SetQueryParam("limit", limit, NullValueHandling.Ignore)
                .SetQueryParam("offset", offset, NullValueHandling.Ignore);


            var result = new IderisHttpClient().GetAsync<List<PedidoIderisDto>>(url, GetAuthorizationHeader(), log).Result;

            if (log != null)
            {
                log.Information("Busca de pedidos do carrinho efetuada com sucesso!");
            }

            return result;
        }
        public ResultadoOperacao<ResultadoOperacaoIderis<PedidoDetalhadoIderisDto>> ObterUnicoPedidoECommerce(int pedidoId, Logger log = null)
        {
            // Fetches the full detail of a single order by its numeric id.
            string url = GetUrlBaseIderis() + $"/order/{pedidoId.ToString()}";

            return new IderisHttpClient().GetAsync<PedidoDetalhadoIderisDto>(url, GetAuthorizationHeader(), log).Result;
        }
        /// <summary>
        /// Two steps: search orders by code, take the Id of the first match, then fetch that
        /// order's detail. Only the first match is used when several orders share the code.
        /// </summary>
        public ResultadoOperacao<ResultadoOperacaoIderis<PedidoDetalhadoIderisDto>> ObterPedidoPorCodigoECommerce(string codigo, Logger log = null)
        {
            var url = GetUrlBaseIderis() + "/order/search";
            url = url
                .SetQueryParam("orderCode", codigo, NullValueHandling.Ignore);

            ResultadoOperacao<ResultadoOperacaoIderis<List<PedidoIderisDto>>> listaPedidos = new IderisHttpClient().GetAsync<List<PedidoIderisDto>>(url, GetAuthorizationHeader(), log).Result;

            string pedidoId = listaPedidos.Resultado?.ObjetoRetorno?.FirstOrDefault()?.Id.ToString();

            // No match, or a failed search, returns the search's Status and Erro with an empty
            // result and skips the detail call.
            if (pedidoId == null)
            {
                // Pedido não encontrado (ou busca com erro): sem ObjetoRetorno, sem chamar /order/ sem id.
                return new ResultadoOperacao<ResultadoOperacaoIderis<PedidoDetalhadoIderisDto>> { Status = listaPedidos.Status, Erro = listaPedidos.Erro, Resultado = new ResultadoOperacaoIderis<PedidoDetalhadoIderisDto>() };
            }

            string urlPedido = GetUrlBaseIderis() + $"/order/{pedidoId}";

            // The detail call passes a null logger, so this request does not appear in the
            // caller's log.
            return new IderisHttpClient().GetAsync<PedidoDetalhadoIderisDto>(urlPedido, GetAuthorizationHeader(), null).Result;
        }
        public ResultadoOperacao<ResultadoOperacaoIderis<List<StatusPedidoIderisDto>>> ObterListaStatusECommerce(int offset = 0, Logger log = null)
        {
            var url = GetUrlBaseIderis() + "/status/search/";
            url = url
                .SetQueryParam("offset", offset, NullValueHandling.Ignore)
                .SetQueryParam("limit", 50, NullValueHandling.Ignore);

            log?.Information("Obtendo lista de tipos de status para o pedido. Aguarde...");

            return new IderisHttpClient().GetAsync<List<StatusPedidoIderisDto>>(url, GetAuthorizationHeader(), log).Result;
        }
        /// <summary>
        /// True only for the exact value "true"; "True" or "1" return false because string.Equals
        /// is ordinal and case-sensitive.
        /// </summary>
        public bool ObterAtualizarStatus()
        {
            if (!string.IsNullOrEmpty(_atualizarStatusIderis) && _atualizarStatusIderis.Equals("true"))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Sends the status change as a PUT to /order; the order is identified inside the body.
        /// </summary>
        public ResultadoOperacao<ResultadoOperacaoIderis<AtualizarStatusPedidoIderisReturnDto>> AtualizarStatusPedidoECommerce(AtualizarStatusPedidoIderisDto status, Logger log = null)
        {
            var url = GetUrlBaseIderis() + "/order";

            var result = new IderisHttpClient().PutAsync<AtualizarStatusPedidoIderisDto, AtualizarStatusPedidoIderisReturnDto>(url, status, GetAuthorizationHeader(), log).Result;

            return result;
        }

        public string ObterTesteImportacaoPedido()
        {
            return _testeImportacaoPedidoIderis;
        }
        public string ObterMarketPlaceTesteImportacaoPedido()
        {
            return _marketPlaceTesteImportacaoPedidoIderis;
        }
        /// <summary>
        /// POSTs invoice data to the invoice path of the given order and returns the simplified
        /// invoice from the response.
        /// </summary>
        public ResultadoOperacao<ResultadoOperacaoIderis<NotaFiscalIderisSimplificadoDto>> GravarNotaFiscalECommerce(int IdPedido, NotaFiscalIderisDto dados, Logger log = null)
        {
            string endPoint = GetUrlBaseIderis() + "/order/" + IdPedido.ToString() + "/invoice";

            if (log != null)
            {
                log.Information("Enviando nota para API Ideris.");
            }

            ResultadoOperacao<ResultadoOperacaoIderis<NotaFiscalIderisSimplificadoDto>> retornoIderis = new IderisHttpClient().PostAsync<NotaFiscalIderisDto, NotaFiscalIderisSimplificadoDto>(endPoint, dados, GetAuthorizationHeader(), log).Result;

            return retornoIderis;
        }
        public ResultadoOperacao<ResultadoOperacaoIderis<NotaFiscalIderisDto>> ObterNotaFiscalPorIdPedido(string IdPedido, Logger log = null)
        {
            // IdPedido is concatenated as-is, with no escaping, unlike the SKU lookups.
            string endPoint = GetUrlBaseIderis() + "/order/" + IdPedido + "/invoice";

            return new IderisHttpClient().GetAsync<NotaFiscalIderisDto>(endPoint, GetAuthorizationHeader(), log, true).Result;
        }
        public string ObterSenhaLiberacaoPendenciaComercial()
        {
            return _senhaLiberacaoPendenciaComercialIderis;
        }
        public string ObterSenhaVendedor()
        {
            return _senhaVendedorIderis;
        }
        /// <summary>
        /// True only for an exact uppercase "S"; a missing value or "s" returns false.
        /// </summary>
        public bool ObterTratarPausaLimiteRequisicoesApi()
        {
            if (!string.IsNullOrEmpty(_tratarPausaApiIderis) && _tratarPausaApiIderis.Equals("S"))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Fixed payment status string that this platform treats as authorized.
        /// </summary>
        public string ObterStatusPagamentoAutorizadoIntegrador()
        {
            return "approved";
        }
        /// <summary>
        /// Same rule as ObterTratarPausaLimiteRequisicoesApi: only an exact "S" enables it.
        /// </summary>
        public bool ObterGerarNumeracaoRandomicaPedidoTeste()
        {
            if (!string.IsNullOrEmpty(_gerarNumeracaoRandomicaPedidoTeste) && _gerarNumeracaoRandomicaPedidoTeste.Equals("S"))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Computes the upper bound for order searches by going back PedidoCriadoNMinutosAtras
        /// minutes from dataHoraAtual, so very recent orders are left out. A missing setting, 0 or
        /// a negative value gives null, meaning no upper bound. A non-integer throws. For example,
        /// 15 with a current time of 10:30 gives 10:15.
        /// </summary>
        public DateTime? ObterDataMaximaImportarPedido(DateTime dataHoraAtual)
        {
            DateTime? dataMaximaConsultarPedidos = null;

            string pedidoCriadoNMinutosAtras = ConfigurationManager.AppSettings["PedidoCriadoNMinutosAtras"];
            if (!string.IsNullOrEmpty(pedidoCriadoNMinutosAtras))
            {
                var transformValue = 0;
                if (!int.TryParse(pedidoCriadoNMinutosAtras, out transformValue))
                {
                    throw new Exception("Parâmetro PedidoCriadoNMinutosAtras não possui um número válido.");
                }

                if (transformValue > 0)
                {
                    dataMaximaConsultarPedidos = dataHoraAtual.AddMinutes(-transformValue);
                }
            }

            return dataMaximaConsultarPedidos;
        }
        public PlataformaIntegradorECommerce ObterPlataformaIntegracao()
        {
            return PlataformaIntegradorECommerce.Ideris;
        }
        /// <summary>
        /// Returns one page of up to 50 departments starting at offset, with the same paging scheme
        /// as the category and brand lists.
        /// </summary>
        public ResultadoOperacao<ResultadoOperacaoIderis<List<DepartamentoIderisDto>>> ObterListaDepartamentos(int offset = 0, Logger log = null)
        {
            var url = GetUrlBaseIderis() + "/department/search/";
            url = url
                .SetQueryParam("offset", offset, NullValueHandling.Ignore)
                .SetQueryParam("limit", 50, NullValueHandling.Ignore);

            log?.Information("Obtendo lista de Departamentos API Ideris. Aguarde...");

            return new IderisHttpClient().GetAsync<List<DepartamentoIderisDto>>(url, GetAuthorizationHeader(), log).Result;
        }
    }
}
