/*
 * Wraps the MU HTTP APIs for the e-commerce integration. Generic GET, POST, PATCH and DELETE
 * helpers build a URL from a configured base address, an endpoint and the token held by the shared
 * IMURepositoryBase, call JsonHttpClient synchronously and package the outcome in a ResponseMuDto.
 * Most public methods are thin wrappers that only choose an endpoint path and a helper. The
 * ...ComResponse helpers read the body as a ResponseMuDto envelope, while the ...SemResponse
 * helpers read it as the bare type and build the envelope themselves. On an
 * UnauthorizedAccessException, a helper asks the base repository for a new token and repeats the
 * request once.
 */
using MonitorIntegracaoECommerce.Helpers;
using MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO;
using MonitorIntegracaoECommerce.Infrastructure.MU.DTO;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;

namespace MonitorIntegracaoECommerce.Infrastructure.MU
{
    /// <summary>
    /// Implements IMURepository on top of IMURepositoryBase, which owns the token and some cached
    /// lookups. Most helpers dereference GetToken().Token directly, so a token has to exist before
    /// they run.
    /// </summary>
    public class MURepository : IMURepository
    {
        /// <summary>
        /// Both base addresses are read once, when the type is initialized. Endpoints are appended
        /// to them without a separator, so each base value has to end where an endpoint path can
        /// start. A missing key yields null, and the later concatenation then produces a relative
        /// string that new Uri rejects.
        /// </summary>
        private static readonly string _urlBaseApiMu = ConfigurationManager.AppSettings["apiMU"];
        /// <summary>
        /// The second base address is used only when a SemResponse helper is called with usarApiMu
        /// false. Those requests send the token in an AuthenticationHeaderValue instead of the
        /// query string.
        /// </summary>
        private static readonly string _urlBaseApiEnterpriseMu = ConfigurationManager.AppSettings["apiEnterpriseMU"];
        /// <summary>
        /// Shared token holder. Every helper reads GetToken() again for each URL it builds, so a
        /// refresh made by one call through ObterTokenApi is picked up by the next call.
        /// </summary>
        private IMURepositoryBase _muRepositoryBase;

        public MURepository(IMURepositoryBase muRepositoryBase)
        {
            _muRepositoryBase = muRepositoryBase;
        }

        /// <summary>
        /// Only forwards to the base repository. Whatever preparation is needed before the first
        /// request happens there.
        /// </summary>
        public void Iniciar()
        {
            _muRepositoryBase.Iniciar();
        }

        /// <summary>
        /// Forwards to the base repository. Callers can use it to force a new token before a batch
        /// of requests, instead of waiting for a 401 retry.
        /// </summary>
        public void ObterTokenApi()
        {
            _muRepositoryBase.ObterTokenApi();
        }

        /// <summary>
        /// Sends dto as JSON to the MU API and expects the reply to be a ResponseMuDto&lt;R&gt;
        /// envelope. Any HasError or Error values come from the server body, not from this method.
        /// </summary>
        public ResponseMuDto<R> PostComResponse<R, T>(string url, T dto, Serilog.Core.Logger log = null)
        {
            ResponseMuDto<R> result = new ResponseMuDto<R>();
            // With token T1 and url "comum/MuLogErroSite", chamada becomes the apiMU base followed
            // by "comum/MuLogErroSite?token=T1".
            string chamada = _urlBaseApiMu + url + "?token=" + _muRepositoryBase.GetToken().Token;

            string jsonPost = JsonConvert.SerializeObject(dto);

            try
            {
                // The log lines leave out the token. They print only the base address, the
                // endpoint and the payload.
                if (log != null)
                {
                    log.Information("");
                    log.Information("Chamada Endpoint: " + _urlBaseApiMu + url);
                    log.Information("JSON Post: " + jsonPost);
                    log.Information("");
                }

                // Blocking on .Result wraps any task failure in an AggregateException. That is why
                // only that exception type is caught below.
                result = JsonHttpClient.PostAsync<object, ResponseMuDto<R>>(new Uri(chamada), jsonPost).Result;
            }
            catch (AggregateException ex)
            {
                // Handle runs the predicate for each inner exception. If an inner exception is not
                // UnauthorizedAccessException, the predicate returns false and Handle rethrows a
                // new AggregateException, which leaves this method because there is no outer
                // catch. An exception thrown by the retry also propagates to the caller.
                ex.Handle((inner) =>
                {
                    if (inner is UnauthorizedAccessException)
                    {
                        if (log != null)
                        {
                            log.Information("UnauthorizedAccessException");
                        }

                        // Refreshing must happen before the URL is rebuilt, because the retry URL
                        // reads GetToken() again to get the new token.
                        _muRepositoryBase.ObterTokenApi();

                        result = JsonHttpClient.PostAsync<object, ResponseMuDto<R>>(new Uri(_urlBaseApiMu + url + "?token=" + _muRepositoryBase.GetToken().Token), JsonConvert.SerializeObject(dto)).Result;

                        return true;
                    }
                    return false;
                });
            }

            // This uses the first chamada, so after a retry the recorded string still holds the
            // token from before the refresh. It includes the token in plain text and is kept on
            // the result, not sent anywhere.
            result.StringChamadaApi = "[API MU] " + chamada + " | Json Post: " + jsonPost;

            return result;
        }

        /// <summary>
        /// Sends dto and deserializes the body directly as R, then wraps it in a new envelope.
        /// Failures become HasError results instead of exceptions, with two cases: an exception
        /// thrown while the request is built, before the try, and an exception thrown by the 401
        /// retry. When usarApiMu is false, the enterprise base address is used and the token goes
        /// into a header.
        /// </summary>
        public ResponseMuDto<R> PostSemResponse<R, T>(string endPoint, T dto, bool naoEnviarNulos = false, bool usarApiMu = true, Serilog.Core.Logger log = null)
        {
            string jsonPost;
            dynamic muResult = null;
            // With usarApiMu true and endPoint "venda/orcamento/criar", chamada is
            // "venda/orcamento/criar?token=T1". With usarApiMu false, it stays the bare endpoint,
            // and the token travels in authenticationHeaderValue instead.
            string chamada = usarApiMu ? endPoint + "?token=" + _muRepositoryBase.GetToken().Token : endPoint;
            string urlApi = usarApiMu ? _urlBaseApiMu : _urlBaseApiEnterpriseMu;
            // The single-argument AuthenticationHeaderValue constructor stores the token as the
            // scheme, with no parameter. JsonHttpClient receives it through bearerToken.
            AuthenticationHeaderValue authenticationHeaderValue = usarApiMu ? null : new AuthenticationHeaderValue(_muRepositoryBase.GetToken().Token);
            Uri uriChamadaPost = new Uri(urlApi + chamada);
            // When true, properties that are null are omitted from the JSON instead of being sent
            // as null. GravarPedidoApiMU relies on this.
            if (naoEnviarNulos)
            {
                jsonPost = JsonConvert.SerializeObject(dto, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }
            else
            {
                jsonPost = JsonConvert.SerializeObject(dto);
            }
            // JsonHttpClient receives this instance. On success, JsonRetornoApi is set from its
            // dado field, or to an empty string when dado is empty.
            RetornoApiMuDto retornoApi = new RetornoApiMuDto();

            try
            {
                muResult = JsonHttpClient.PostAsync<object, R>(uriChamadaPost, jsonPost, bearerToken: authenticationHeaderValue, retornoApi: retornoApi).Result;
            }
            catch (AggregateException ex)
            {
                try
                {
                    // Handle has three outcomes. A 401 triggers one retry with a fresh token. A
                    // BadRequestException is turned into a plain Exception carrying the URI. Any
                    // other inner exception makes Handle rethrow an AggregateException. The catch
                    // below converts the last two cases into an error response.
                    ex.Handle((inner) =>
                    {
                        if (inner is UnauthorizedAccessException)
                        {
                            if (log != null)
                            {
                                log.Information("UnauthorizedAccessException");
                            }

                            _muRepositoryBase.ObterTokenApi();

                            // These locals shadow the outer ones on purpose. They rebuild the URL
                            // and header with the refreshed token, and uriChamadaPost is
                            // reassigned so that the success result reports the URI that was
                            // actually called.
                            string chamada = usarApiMu ? endPoint + "?token=" + _muRepositoryBase.GetToken().Token : endPoint;
                            string urlApi = usarApiMu ? _urlBaseApiMu : _urlBaseApiEnterpriseMu;
                            AuthenticationHeaderValue authenticationHeaderValue = usarApiMu ? null : new AuthenticationHeaderValue(_muRepositoryBase.GetToken().Token);
                            uriChamadaPost = new Uri(urlApi + chamada);
                            muResult = JsonHttpClient.PostAsync<object, R>(uriChamadaPost, jsonPost, bearerToken: authenticationHeaderValue, retornoApi: retornoApi).Result;
                            return true;
                        }
                        else if (inner is BadRequestException exInner)
                        {
                            throw new Exception($"[BadRequest: {uriChamadaPost}] - {exInner.Message}");
                        }
                        return false;
                    });
                }
                catch (Exception ex2)
                {
                    // Data keeps muResult, which is still null unless a retry assigned it before
                    // the failure. Json and JsonRetornoApi are not set on this path.
                    return new ResponseMuDto<R>
                    {
                        HasError = true,
                        Error = new Error
                        {
                            UserMessage = ex2.Message
                        },
                        Data = muResult,
                        StringChamadaApi = $"[API MU] {uriChamadaPost}"
                    };
                }
            }

            // On success, Json holds the request payload and JsonRetornoApi holds the raw reply
            // captured in retornoApi, so callers can log both sides of the exchange.
            return new ResponseMuDto<R>
            {
                HasError = false,
                Error = null,
                Data = muResult,
                Json = jsonPost,
                StringChamadaApi = uriChamadaPost.ToString(),
                JsonRetornoApi = retornoApi != null && !String.IsNullOrEmpty(retornoApi.dado) ? (retornoApi.dado) : String.Empty
            };
        }

        /// <summary>
        /// Works like PostSemResponse but issues a PATCH and passes the logger to JsonHttpClient.
        /// It has no naoEnviarNulos switch: null properties are always left out of the payload.
        /// </summary>
        public ResponseMuDto<R> PatchSemResponse<R, T>(string endPoint, T dto, bool usarApiMu = true, Serilog.Core.Logger log = null)
        {
            dynamic muResult = null;
            string chamada = usarApiMu ? endPoint + "?token=" + _muRepositoryBase.GetToken().Token : endPoint;
            string urlApi = usarApiMu ? _urlBaseApiMu : _urlBaseApiEnterpriseMu;

            AuthenticationHeaderValue authenticationHeaderValue = usarApiMu ? null : new AuthenticationHeaderValue(_muRepositoryBase.GetToken().Token);
            Uri uriChamadaPatch = new Uri(urlApi + chamada);

            // Because nulls are ignored here, a PATCH can send only the fields that are set. A
            // property left null stays out of the JSON instead of being sent as an explicit null.
            string jsonPost = JsonConvert.SerializeObject(dto, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

            RetornoApiMuDto retornoApi = new RetornoApiMuDto();

            try
            {
                muResult = JsonHttpClient.PatchAsync<object, R>(uriChamadaPatch, jsonPost, bearerToken: authenticationHeaderValue, retornoApi: retornoApi, log: log).Result;
            }
            catch (AggregateException ex)
            {
                try
                {
                    // The case handling matches PostSemResponse. A 401 gets one retry with a
                    // rebuilt URI and header, a BadRequestException becomes an Exception naming
                    // the URI, and anything else is rethrown by Handle and caught below.
                    ex.Handle((inner) =>
                    {
                        if (inner is UnauthorizedAccessException)
                        {
                            if (log != null)
                            {
                                log.Information("UnauthorizedAccessException");
                            }

                            _muRepositoryBase.ObterTokenApi();

                            string chamada = usarApiMu ? endPoint + "?token=" + _muRepositoryBase.GetToken().Token : endPoint;
                            string urlApi = usarApiMu ? _urlBaseApiMu : _urlBaseApiEnterpriseMu;
                            AuthenticationHeaderValue authenticationHeaderValue = usarApiMu ? null : new AuthenticationHeaderValue(_muRepositoryBase.GetToken().Token);
                            uriChamadaPatch = new Uri(urlApi + chamada);
                            muResult = JsonHttpClient.PatchAsync<object, R>(uriChamadaPatch, jsonPost, bearerToken: authenticationHeaderValue, retornoApi: retornoApi, log: log).Result;
                            return true;
                        }
                        else if (inner is BadRequestException exInner)
                        {
                            throw new Exception($"[BadRequest: {uriChamadaPatch}] - {exInner.Message}");
                        }
                        return false;
                    });
                }
                catch (Exception ex2)
                {
                    // Error result for the PATCH. It keeps the URI of the last attempt, and Data
                    // is null unless a retry produced a value first.
                    return new ResponseMuDto<R>
                    {
                        HasError = true,
                        Error = new Error
                        {
                            UserMessage = ex2.Message
                        },
                        Data = muResult,
                        StringChamadaApi = $"[API MU] {uriChamadaPatch}"
                    };
                }
            }

            return new ResponseMuDto<R>
            {
                HasError = false,
                Error = null,
                Data = muResult,
                Json = jsonPost,
                StringChamadaApi = uriChamadaPatch.ToString(),
                JsonRetornoApi = retornoApi != null && !String.IsNullOrEmpty(retornoApi.dado) ? (retornoApi.dado) : String.Empty
            };
        }

        /// <summary>
        /// Posts to the MU API and keeps the reply body as an unparsed string. JsonHttpClient's
        /// NoEnsure variant is used, so the caller gets the raw body and inspects it itself, as the
        /// entrega methods below do.
        /// </summary>
        public ResponseMuDto<string> PostDynamic<T>(string url, T dto, Serilog.Core.Logger log = null)
        {
            string muResult = null;
            // The null-conditional here means a missing token object yields "?token=" with nothing
            // after it, instead of a NullReferenceException.
            string chamada = _urlBaseApiMu + url + "?token=" + _muRepositoryBase.GetToken()?.Token;

            string jsonPost = JsonConvert.SerializeObject(dto);

            try
            {
                if (log != null)
                {
                    log.Information("");
                    log.Information("Chamada Endpoint: " + _urlBaseApiMu + url);
                    log.Information("JSON Post: " + jsonPost);
                    log.Information("");
                }

                muResult = JsonHttpClient.PostAsyncNoEnsure<object>(new Uri(chamada), jsonPost, log: log).Result;
            }
            catch (AggregateException ex)
            {
                // Only a 401 is retried. Every other inner exception makes Handle rethrow, so this
                // method ends up returning normally (after a success or a successful retry) or
                // throwing an AggregateException.
                ex.Handle((inner) =>
                {
                    if (inner is UnauthorizedAccessException)
                    {
                        _muRepositoryBase.ObterTokenApi();

                        muResult = JsonHttpClient.PostAsyncNoEnsure<object>(new Uri(_urlBaseApiMu + url + "?token=" + _muRepositoryBase.GetToken()?.Token), JsonConvert.SerializeObject(dto)).Result;

                        return true;
                    }
                    return false;
                });
            }

            // HasError is always false here. Any error reported by the server has to be read from
            // Data by the caller.
            return new ResponseMuDto<string>
            {
                HasError = false,
                Error = null,
                Data = muResult,
                Json = jsonPost,
                StringChamadaApi = chamada
            };
        }

        /// <summary>
        /// GETs from the MU API and deserializes the whole body as a ResponseMuDto&lt;R&gt;
        /// envelope. Query parameters come from JsonHttpClient.ToQueryString(filtros) and are
        /// appended right after the token parameter.
        /// </summary>
        public ResponseMuDto<R> GetComResponse<R, T>(string endPoint, T filtros, Serilog.Core.Logger log = null)
        {
            ResponseMuDto<R> muResult = new ResponseMuDto<R>();
            Uri uriChamadaGet = null;
            JsonRetorno objRetorno = new JsonRetorno();
            string chamada = string.Empty;

            try
            {
                // Building the URL inside the try does not protect against a failed GetToken()
                // call: only AggregateException is caught, so other exceptions from this line
                // leave the method.
                chamada = _urlBaseApiMu + endPoint + "?token=" + _muRepositoryBase.GetToken().Token + JsonHttpClient.ToQueryString(filtros);

                if (log != null)
                {
                    // The token is left out of this log line, while chamada and StringChamadaApi
                    // include it.
                    log.Information("Chamada API MU: " + _urlBaseApiMu + endPoint + JsonHttpClient.ToQueryString(filtros));
                }

                uriChamadaGet = new Uri(chamada);

                // objRetorno is passed so that JsonHttpClient can store the raw reply. It is
                // copied into JsonRetornoApi at the end of the method.
                muResult = JsonHttpClient.GetAsync<ResponseMuDto<R>>(uriChamadaGet, log: log, retorno: objRetorno).Result;
            }
            catch (AggregateException ex)
            {
                // A 401 causes one retry with the refreshed token. Any other inner exception is
                // logged with the outer exception's message, then Handle rethrows, so the caller
                // receives an AggregateException instead of a result.
                ex.Handle((inner) =>
                {
                    if (inner is UnauthorizedAccessException)
                    {
                        _muRepositoryBase.ObterTokenApi();

                        muResult = JsonHttpClient.GetAsync<ResponseMuDto<R>>(new Uri(_urlBaseApiMu + endPoint + "?token=" + _muRepositoryBase.GetToken().Token + JsonHttpClient.ToQueryString(filtros)), log: log).Result;

                        return true;
                    }
                    else
                    {
                        if (log != null)
                        {
                            log.Error("Erro: " + ex.Message);
                        }
                    }
                    return false;
                });
            }

            // muResult is the object deserialized from the server, so these two assignments
            // overwrite any values the server sent in those properties.
            muResult.StringChamadaApi = "[API MU] " + chamada;
            muResult.JsonRetornoApi = objRetorno.Json;

            return muResult;
        }

        /// <summary>
        /// Performs a GET and deserializes the body as R into a new envelope. The second argument
        /// to ToQueryString tells it which API the query string is meant for. Errors are reported
        /// the same way as in PostSemResponse: a HasError result with the message of the failure.
        /// </summary>
        public ResponseMuDto<R> GetSemResponse<R, T>(string endPoint, T filtros, bool usarApiMu = true, Serilog.Core.Logger log = null)
        {
            dynamic muResult = null;
            Uri uriChamadaGet = null;
            try
            {

                string chamada = usarApiMu ? endPoint + "?token=" + _muRepositoryBase.GetToken().Token : endPoint;
                string urlApi = usarApiMu ? _urlBaseApiMu : _urlBaseApiEnterpriseMu;
                AuthenticationHeaderValue authenticationHeaderValue = usarApiMu ? null : new AuthenticationHeaderValue(_muRepositoryBase.GetToken().Token);

                // The query string is appended after chamada, so with the MU API it follows
                // "?token=...", and with the enterprise API it follows the bare endpoint path.
                uriChamadaGet = new Uri(urlApi + chamada + JsonHttpClient.ToQueryString(filtros, usarApiMu));

                muResult = JsonHttpClient.GetAsync<R>(uriChamadaGet, bearerToken: authenticationHeaderValue, log: log).Result;
            }
            catch (AggregateException ex)
            {
                try
                {
                    // A 401 leads to one retry with rebuilt URL and header. A BadRequestException
                    // is converted to an Exception naming the URI. Any other inner exception is
                    // rethrown by Handle and turned into a HasError result by the catch below.
                    ex.Handle((inner) =>
                    {
                        if (inner is UnauthorizedAccessException)
                        {
                            _muRepositoryBase.ObterTokenApi();

                            string chamada = usarApiMu ? endPoint + "?token=" + _muRepositoryBase.GetToken().Token : endPoint;
                            string urlApi = usarApiMu ? _urlBaseApiMu : _urlBaseApiEnterpriseMu;
                            AuthenticationHeaderValue authenticationHeaderValue = usarApiMu ? null : new AuthenticationHeaderValue(_muRepositoryBase.GetToken().Token);

                            uriChamadaGet = new Uri(urlApi + chamada + JsonHttpClient.ToQueryString(filtros, usarApiMu));

                            muResult = JsonHttpClient.GetAsync<R>(uriChamadaGet, bearerToken: authenticationHeaderValue, log: log).Result;

                            return true;
                        }
                        else if (inner is BadRequestException exInner)
                        {
                            // uriChamadaGet is the URI of the failing attempt. It stays null only
                            // if building the URI itself failed.
                            throw new Exception($"[BadRequest: {uriChamadaGet}] - {exInner.Message}");
                        }
                        return false;
                    });
                }
                catch (Exception ex2)
                {
                    return new ResponseMuDto<R>()
                    {
                        HasError = true,
                        Error = new Error()
                        {
                            UserMessage = ex2.Message
                        },
                        Data = muResult,
                        StringChamadaApi = $"[API MU] {uriChamadaGet}"
                    };
                }
            }

            // Unlike the POST and PATCH versions, the success result carries neither the request
            // JSON nor the raw reply. It also prefixes StringChamadaApi with "[API MU]" whichever
            // base address was used.
            return new ResponseMuDto<R>()
            {
                HasError = false,
                Error = null,
                Data = muResult,
                StringChamadaApi = $"[API MU] {uriChamadaGet}"
            };
        }

        /// <summary>
        /// Mirrors GetComResponse with a DELETE. Filters go into the query string and the body is
        /// read as a ResponseMuDto&lt;R&gt; envelope.
        /// </summary>
        public ResponseMuDto<R> DeleteComResponse<R, T>(string endPoint, T filtros, Serilog.Core.Logger log = null)
        {
            ResponseMuDto<R> muResult = new ResponseMuDto<R>();
            Uri uriChamadaGet = null;
            // objRetorno is not passed to DeleteAsync, so JsonRetornoApi receives the Json value
            // of a freshly constructed JsonRetorno.
            JsonRetorno objRetorno = new JsonRetorno();
            string chamada = string.Empty;

            try
            {
                chamada = _urlBaseApiMu + endPoint + "?token=" + _muRepositoryBase.GetToken().Token + JsonHttpClient.ToQueryString(filtros);

                if (log != null)
                {
                    log.Information("Chamada API MU: " + _urlBaseApiMu + endPoint + JsonHttpClient.ToQueryString(filtros));
                }

                uriChamadaGet = new Uri(chamada);

                muResult = JsonHttpClient.DeleteAsync<ResponseMuDto<R>>(uriChamadaGet, log: log).Result;
            }
            catch (AggregateException ex)
            {
                // Only a 401 is retried. Any other inner exception is logged if a logger was
                // given, then Handle rethrows an AggregateException to the caller.
                ex.Handle((inner) =>
                {
                    if (inner is UnauthorizedAccessException)
                    {
                        _muRepositoryBase.ObterTokenApi();

                        muResult = JsonHttpClient.DeleteAsync<ResponseMuDto<R>>(new Uri(_urlBaseApiMu + endPoint + "?token=" + _muRepositoryBase.GetToken().Token + JsonHttpClient.ToQueryString(filtros)), log: log).Result;

                        return true;
                    }
                    else
                    {
                        if (log != null)
                        {
                            log.Error("Erro: " + ex.Message);
                        }
                    }
                    return false;
                });
            }

            muResult.StringChamadaApi = "[API MU] " + chamada;
            muResult.JsonRetornoApi = objRetorno.Json;

            return muResult;
        }

        /// <summary>
        /// Performs a DELETE that has no filters and no body. The endpoint path has to identify the
        /// resource by itself, as in ExcluirVariacao. Errors produce a HasError result in the same
        /// way as in the other SemResponse helpers.
        /// </summary>
        public ResponseMuDto<R> DeleteSemResponse<R>(string endPoint, bool usarApiMu = true, Serilog.Core.Logger log = null)
        {
            dynamic muResult = null;
            Uri uriChamadaDelete = null;
            try
            {
                string chamada = usarApiMu ? endPoint + "?token=" + _muRepositoryBase.GetToken().Token : endPoint;
                string urlApi = usarApiMu ? _urlBaseApiMu : _urlBaseApiEnterpriseMu;
                AuthenticationHeaderValue authenticationHeaderValue = usarApiMu ? null : new AuthenticationHeaderValue(_muRepositoryBase.GetToken().Token);

                uriChamadaDelete = new Uri(urlApi + chamada);

                muResult = JsonHttpClient.DeleteAsync<R>(uriChamadaDelete, bearerToken: authenticationHeaderValue).Result;
            }
            catch (AggregateException ex)
            {
                try
                {
                    // The rules match the other SemResponse helpers: one retry on 401, a
                    // BadRequest wrapped with the URI, and anything else rethrown and converted
                    // below.
                    ex.Handle((inner) =>
                    {
                        if (inner is UnauthorizedAccessException)
                        {
                            _muRepositoryBase.ObterTokenApi();

                            string chamada = usarApiMu ? endPoint + "?token=" + _muRepositoryBase.GetToken().Token : endPoint;
                            string urlApi = usarApiMu ? _urlBaseApiMu : _urlBaseApiEnterpriseMu;
                            AuthenticationHeaderValue authenticationHeaderValue = usarApiMu ? null : new AuthenticationHeaderValue(_muRepositoryBase.GetToken().Token);

                            uriChamadaDelete = new Uri(urlApi + chamada);

                            muResult = JsonHttpClient.DeleteAsync<R>(uriChamadaDelete, bearerToken: authenticationHeaderValue).Result;

                            return true;
                        }
                        else if (inner is BadRequestException exInner)
                        {
                            throw new Exception($"[BadRequest: {uriChamadaDelete}] - {exInner.Message}");
                        }
                        return false;
                    });
                }
                catch (Exception ex2)
                {
                    return new ResponseMuDto<R>()
                    {
                        HasError = true,
                        Error = new Error()
                        {
                            UserMessage = ex2.Message
                        },
                        Data = muResult,
                        StringChamadaApi = $"[API MU] {uriChamadaDelete}"
                    };
                }
            }

            return new ResponseMuDto<R>()
            {
                HasError = false,
                Error = null,
                Data = muResult,
                StringChamadaApi = $"[API MU] {uriChamadaDelete}"
            };
        }

        /// <summary>
        /// Every wrapper from here on only fixes the endpoint path and the generic types. Retry and
        /// error behaviour come from the helper each one calls.
        /// </summary>
        public ResponseMuDto<PageMessageDto<ProtocoloPendenteDto>> ObterProtocolosPendentesIntegracaoProduto(FiltroMuDto filtro)
        {
            string chamada = "comum/ObterLogEcommerceProtocoloPendente";
            return GetComResponse<PageMessageDto<ProtocoloPendenteDto>, FiltroMuDto>(chamada, filtro);
        }

        /// <summary>
        /// The Gravar... methods below post through PostComResponse. The server's envelope is
        /// returned as is, with StringChamadaApi added.
        /// </summary>
        public ResponseMuDto<string> AtualizarStatusMuLogIntegracaoSite(MuLogIntegracaoSiteDto dados)
        {
            string url = "comum/AtualizarStatusProtocoloLogIntegracaoSite";
            return PostComResponse<string, MuLogIntegracaoSiteDto>(url, dados);
        }

        public ResponseMuDto<string> GravarIdProdutoIntegradorApiMU(GravarIdProdutoIntegradorDto dados)
        {
            string url = "produto/ProdutoECommerceAtualizar";
            return PostComResponse<string, GravarIdProdutoIntegradorDto>(url, dados);
        }

        public ResponseMuDto<string> GravarMuLogIntegracaoSite(MuLogIntegracaoSiteDto dados)
        {
            string url = "comum/MuLogIntegracaoSite";

            return PostComResponse<string, MuLogIntegracaoSiteDto>(url, dados);
        }

        public ResponseMuDto<string> GravarMuLogErroSite(MuLogErroSiteDto dados)
        {
            string url = "comum/MuLogErroSite";

            return PostComResponse<string, MuLogErroSiteDto>(url, dados);
        }

        public ResponseMuDto<string> GravarDadosElmahErrorApiMU(ElmahErrorDto dados)
        {
            string url = "comum/ElmahError";

            return PostComResponse<string, ElmahErrorDto>(url, dados);
        }

        public ResponseMuDto<DadosAdicionaisProdutoECommerceDto> GravarCategoriaProdutoECommerceApiMU(DadosAdicionaisProdutoECommerceDto dto)
        {
            string url = "produto/CategoriaECommerce";

            return PostComResponse<DadosAdicionaisProdutoECommerceDto, DadosAdicionaisProdutoECommerceDto>(url, dto);
        }

        public ResponseMuDto<DadosAdicionaisProdutoECommerceDto> GravarSubCategoriaProdutoECommerceApiMU(DadosAdicionaisProdutoECommerceDto dto)
        {
            string url = "produto/SubCategoriaECommerce";

            return PostComResponse<DadosAdicionaisProdutoECommerceDto, DadosAdicionaisProdutoECommerceDto>(url, dto);
        }

        public ResponseMuDto<DadosAdicionaisProdutoECommerceDto> GravarMarcaProdutoECommerceApiMU(DadosAdicionaisProdutoECommerceDto dto)
        {
            string url = "produto/MarcaECommerce";

            return PostComResponse<DadosAdicionaisProdutoECommerceDto, DadosAdicionaisProdutoECommerceDto>(url, dto);
        }

        public ResponseMuDto<DadosAdicionaisProdutoECommerceDto> GravarDepartamentoProdutoECommerceApiMU(DadosAdicionaisProdutoECommerceDto dto)
        {
            string url = "produto/DepartamentoECommerce";

            return PostComResponse<DadosAdicionaisProdutoECommerceDto, DadosAdicionaisProdutoECommerceDto>(url, dto);
        }

        /// <summary>
        /// The endpoint comes from the caller. For example, "MarcaECommerce" gives
        /// "produto/MarcaECommerce", which is the same URL as GravarMarcaProdutoECommerceApiMU.
        /// </summary>
        public ResponseMuDto<DadosAdicionaisProdutoECommerceDto> GravarDadosAdicionaisProdutoECommerceApiMU(DadosAdicionaisProdutoECommerceDto dto, string endPoint_dadoadicional)
        {
            string url = "produto/" + endPoint_dadoadicional;

            return PostComResponse<DadosAdicionaisProdutoECommerceDto, DadosAdicionaisProdutoECommerceDto>(url, dto);
        }

        /// <summary>
        /// This is the only product query here that forwards a logger, which makes GetComResponse
        /// log the URL without its token.
        /// </summary>
        public ResponseMuDto<PageMessageDto<ProdutoECommerceDto>> ObterProdutosErpParaSalvarNoEcommerce(FiltroMuDto filtros, Serilog.Core.Logger log = null)
        {
            string chamada = "produto/ProdutoECommerce";
            return GetComResponse<PageMessageDto<ProdutoECommerceDto>, FiltroMuDto>(chamada, filtros, log);
        }

        public ResponseMuDto<PageMessageDto<EstoqueECommerceDto>> ObterEstoqueErpParaSalvarNoEcommerce(FiltroMuDto filtros)
        {
            string chamada = "produto/estoque/EstoqueECommerce";
            return GetComResponse<PageMessageDto<EstoqueECommerceDto>, FiltroMuDto>(chamada, filtros);
        }

        public ResponseMuDto<string> GravarEstoqueArmazemECommerce(EstoqueArmazemECommerceDto dados)
        {
            string url = "comum/EstoqueArmazemECommerce";

            return PostComResponse<string, EstoqueArmazemECommerceDto>(url, dados);
        }

        public ResponseMuDto<string> GravarMuLogEstoqueArmazem(MuLogEstoqueArmazemECommerceDto dados)
        {
            string url = "comum/MuLogEstoqueArmazem";

            return PostComResponse<string, MuLogEstoqueArmazemECommerceDto>(url, dados);
        }

        public ResponseMuDto<IList<PlataformaECommerceDto>> ObterConfiguracaoPlataformaEcommerce(FiltroConfiguracaoPlataformaDto filtros)
        {
            string chamada = "comum/ConfiguracaoPlataformaECommerce";
            return GetComResponse<IList<PlataformaECommerceDto>, FiltroConfiguracaoPlataformaDto>(chamada, filtros);
        }

        public ResponseMuDto<IList<ParametrizacoesECommerceDto>> ObterParametrizacaoEcommerce(FiltroParametrizacoesECommerceDto filtros)
        {
            string chamada = "comum/ParametrizacoesEcommerce";
            return GetComResponse<IList<ParametrizacoesECommerceDto>, FiltroParametrizacoesECommerceDto>(chamada, filtros);
        }

        public ResponseMuDto<IList<ParametroECommerceDto>> ObterParametroEcommerce(FiltroParametroECommerceDto filtros)
        {
            string chamada = "comum/NomeParametroECommerce";
            return GetComResponse<IList<ParametroECommerceDto>, FiltroParametroECommerceDto>(chamada, filtros);
        }

        /// <summary>
        /// Modifies the caller's filter object: a missing OidItem is set to 0 before the query
        /// string is built, so the parameter is always sent.
        /// </summary>
        public ResponseMuDto<string> ObterParametro(FiltroParametroDto filtros)
        {
            string chamada = "comum/parametro";

            if (!filtros.OidItem.HasValue)
            {
                filtros.OidItem = 0;
            }

            // Uses the SemResponse GET, so the body is read as a plain string and not as an
            // envelope.
            return GetSemResponse<string, FiltroParametroDto>(chamada, filtros);
        }

        /// <summary>
        /// The list comes from the base repository's own call. Its fields are copied one by one
        /// into an envelope of the interface's type.
        /// </summary>
        public ResponseMuDto<IList<FilialDadosBasicosDto>> ObterListaDadosBasicosFiliais()
        {
            var response = _muRepositoryBase.ObterListaDadosBasicosFiliais();

            return new ResponseMuDto<IList<FilialDadosBasicosDto>>()
            {
                Error = response.Error,
                HasError = response.HasError,
                Json = response.Json,
                JsonRetornoApi = response.JsonRetornoApi,
                StringChamadaApi = response.StringChamadaApi,
                Data = response.Data
            };
        }

        public ResponseMuDto<PageMessageDto<ControleIntegracaoPedidoECommerceDto>> ObterControleIntegracaoPedidoECommerce(FiltroControleIntegracaoPedidoECommerceDto filtros)
        {
            string chamada = "venda/orcamento/PedidoECommerce";

            return GetComResponse<PageMessageDto<ControleIntegracaoPedidoECommerceDto>, FiltroControleIntegracaoPedidoECommerceDto>(chamada, filtros);
        }

        /// <summary>
        /// Uses the SemResponse GET, so the body is deserialized straight into the CidadeDto array.
        /// </summary>
        public ResponseMuDto<CidadeDto[]> ObterCidadesPorEstado(FiltroCidadeDto filtros)
        {
            string chamada = "comum/cidades";

            var retorno = GetSemResponse<CidadeDto[], FiltroCidadeDto>(chamada, filtros);

            return retorno;
        }

        /// <summary>
        /// Returns whatever dictionary the base repository holds. No request is made here.
        /// </summary>
        public Dictionary<string, UfEstadoDto> ObterDicionarioUF()
        {
            return _muRepositoryBase.GetDicionarioEstados();
        }

        public ResponseMuDto<PageMessageDto<MapeamentoTransportadoraDto>> ObterMapeamentoTransportadora(FiltroMapeamentoTransportadoraDto filtros)
        {
            string chamada = "Transportadora/MapeamentoTransportadoraECommerce";

            return GetComResponse<PageMessageDto<MapeamentoTransportadoraDto>, FiltroMapeamentoTransportadoraDto>(chamada, filtros);
        }

        public ResponseMuDto<PageMessageDto<MapeamentoTransportadoraDto>> ObterMapeamentoTransportadoraPorMercado(FiltroMapeamentoTransportadoraPorMercadoDto filtros)
        {
            string chamada = "Transportadora/MapeamentoPorMercado";

            return GetComResponse<PageMessageDto<MapeamentoTransportadoraDto>, FiltroMapeamentoTransportadoraPorMercadoDto>(chamada, filtros);
        }

        public ResponseMuDto<IList<MapeamentoPlanoDePagamentoDto>> ObterMapeamentoPlanoDePagamento(FiltroMapeamentoPlanoDePagamentoDto filtros)
        {
            string chamada = "planoDePagamento/MapeamentoPlanoPagamentoECommerce";

            return GetComResponse<IList<MapeamentoPlanoDePagamentoDto>, FiltroMapeamentoPlanoDePagamentoDto>(chamada, filtros);
        }

        public ResponseMuDto<IList<MapeamentoFormaPagamentoTipoDocumentoDto>> ObterMapeamentoFormaPagamentoTipoDocumento(FiltroMapeamentoFormaPagamentoTipoDocumentoDto filtros)
        {
            string chamada = "financeiro/formapagamento/mapeamentoFormaPagamentoTipoDocumentoECommerce";

            return GetComResponse<IList<MapeamentoFormaPagamentoTipoDocumentoDto>, FiltroMapeamentoFormaPagamentoTipoDocumentoDto>(chamada, filtros);
        }

        public ResponseMuDto<SkuProdutoECommerceDto> ObterProdutoErp(FiltroProdutoMuDto filtros)
        {
            string chamada = "produto/BuscarProdutoECommerceOuVariacao";

            return GetComResponse<SkuProdutoECommerceDto, FiltroProdutoMuDto>(chamada, filtros);
        }

        /// <summary>
        /// Posts to the same endpoint that ObterControleIntegracaoPedidoECommerce reads with GET.
        /// </summary>
        public ResponseMuDto<bool> GravarControleIntegracaoPedidoECommerce(ControleIntegracaoPedidoECommerceDto dados, Serilog.Core.Logger log = null)
        {
            string chamada = "venda/orcamento/PedidoECommerce";

            return PostComResponse<bool, ControleIntegracaoPedidoECommerceDto>(chamada, dados);
        }

        public ResponseMuDto<bool> GravarMuLogPedidoSite(MuLogIntegracaoPedidoDto dados)
        {
            string url = "comum/MuLogIntegracaoPedido";

            return PostComResponse<bool, MuLogIntegracaoPedidoDto>(url, dados);
        }

        public ResponseMuDto<MetodoMapeamentoDocumentoDto> ObterMetodoMapeamentoDocumentoECommerce(FiltroMetodoMapeamentoDocumentoDto filtro)
        {
            string chamada = "comum/MetodoMapeamentoDocumentoECommerce";

            return GetComResponse<MetodoMapeamentoDocumentoDto, FiltroMetodoMapeamentoDocumentoDto>(chamada, filtro);
        }

        /// <summary>
        /// The bare endpoint "PlanoDePagamento" gets the token appended, and the filters are
        /// encoded by ToQueryString.
        /// </summary>
        public ResponseMuDto<PlanoDePagamentoDto[]> ObterPlanosPagamento(FiltroPlanoDePagamentoDto filtros)
        {
            string chamada = "PlanoDePagamento";

            return GetSemResponse<PlanoDePagamentoDto[], FiltroPlanoDePagamentoDto>(chamada, filtros);
        }

        /// <summary>
        /// Creates the sale through PostSemResponse with naoEnviarNulos true, so unset fields stay
        /// out of the payload.
        /// </summary>
        public ResponseMuDto<PedidoRetornoDto> GravarPedidoApiMU(PedidoDto pedido)
        {
            string endPoint = "venda/orcamento/criar";
            var retorno = PostSemResponse<PedidoRetornoDto, PedidoDto>(endPoint, pedido, true);

            // DomainData is read dynamically to copy Numero onto the typed result. If the member
            // is missing or cannot be converted, the catch sets Numero to 0, so callers can treat
            // 0 as "no number returned".
            if (retorno.Data != null && retorno.Data.DomainData != null)
            {
                try
                {
                    dynamic mu = retorno.Data.DomainData;
                    retorno.Data.Numero = mu.Numero;
                }
                catch (Exception ex)
                {
                    retorno.Data.Numero = 0;
                }
            }

            return retorno;
        }

        public ResponseMuDto<BuscaPedidoPorReferenciaRetornoDto> ObterDadosPedidoPorReferencia(FiltroBuscaPorReferenciaDto filtros)
        {
            string chamada = "venda/orcamento/ObterPedidoPorReferencia";

            return GetComResponse<BuscaPedidoPorReferenciaRetornoDto, FiltroBuscaPorReferenciaDto>(chamada, filtros);
        }

        /// <summary>
        /// DTO.Log and DTO.Geral are resolved relative to the enclosing namespaces, which is how
        /// the code tells these types apart from others with similar names.
        /// </summary>
        public ResponseMuDto<bool> AtualizarControleIntegracaoPedidoECommerce(DTO.Log.AtualizarControleIntegracaoPedidoDto dados)
        {
            string chamada = "venda/orcamento/AtualizarPedidoEcommerce";

            return PostComResponse<bool, DTO.Log.AtualizarControleIntegracaoPedidoDto>(chamada, dados);
        }

        public ResponseMuDto<IList<DTO.Geral.PedidosNaoEncerradosDto>> ObterPedidosNaoEncerrados(FiltroMuDto filtro)
        {
            string chamada = "venda/orcamento/PedidosNaoEncerrados";

            return GetComResponse<IList<DTO.Geral.PedidosNaoEncerradosDto>, FiltroMuDto>(chamada, filtro);
        }

        /// <summary>
        /// Passing string as the filter type with a null value sends only the token, leaving the
        /// query string to whatever ToQueryString produces for null.
        /// </summary>
        public ResponseMuDto<DateTime> ObterDataHoraBancoDeDados()
        {
            string chamada = "comum/ObterDataHoraBancoDeDados";

            return GetComResponse<DateTime, string>(chamada, null);
        }

        public ResponseMuDto<IList<DTO.Geral.NotasPedidoECommerceDto>> ObterNotasVendaPedidoECommerce(FiltroControleIntegracaoPedidoECommerceDto filtro)
        {
            string chamada = "fiscal/ObterNotasVendaPedidoECommerce";

            return GetComResponse<IList<DTO.Geral.NotasPedidoECommerceDto>, FiltroControleIntegracaoPedidoECommerceDto>(chamada, filtro);
        }

        public ResponseMuDto<IList<NotaEntreguePedidosDto>> ObterNotasComEntregaConfirmadaNaExpedicao(FiltroMuDto filtro)
        {
            string chamada = "fiscal/ObterNotasEntreguesPedidosECommerce";

            return GetComResponse<IList<NotaEntreguePedidosDto>, FiltroMuDto>(chamada, filtro);
        }

        public ResponseMuDto<IList<PedidoECommerceFaturadoNaoEntregueDto>> ObterPedidosFaturadosNaoEntreguesERP(FiltroMuDto filtro)
        {
            string chamada = "venda/orcamento/ObterPedidosECommerceFaturadosMasNaoEntregues";

            return GetComResponse<IList<PedidoECommerceFaturadoNaoEntregueDto>, FiltroMuDto>(chamada, filtro);
        }

        public ResponseMuDto<IList<NotasNaoEntreguesPedidoECommerceDto>> ObterNotasNaoEntreguesPedidoECommerceERP(FiltroNotasNaoEntreguesPedidoDto filtro, Serilog.Core.Logger log = null)
        {
            string chamada = "fiscal/ObterNotasNaoEntreguesPedidosECommerce";

            return GetComResponse<IList<NotasNaoEntreguesPedidoECommerceDto>, FiltroNotasNaoEntreguesPedidoDto>(chamada, filtro, log);
        }

        /// <summary>
        /// PostDynamic returns the raw reply. A body reading " true " becomes " TRUE " after
        /// ToUpper and "TRUE" after Trim, which gives Data true. A body containing "ERROR" is
        /// deserialized as RetornoGenericoDto and its Error becomes the user message. An empty
        /// body, or any other text, returns the envelope exactly as constructed.
        /// </summary>
        public ResponseMuDto<bool> AtualizarControleEntregaNotaFiscalPedidoECommerce(DTO.Geral.ControleIntegracaoNotaFiscalPedidoDto dados)
        {
            var objRetornoNotas = PostDynamic<DTO.Geral.ControleIntegracaoNotaFiscalPedidoDto>("fiscal/AtualizarControleEntregaNotaFiscalPedidoECommerce", dados);

            ResponseMuDto<bool> objRetorno = new ResponseMuDto<bool>();

            if (objRetornoNotas != null && !string.IsNullOrEmpty(objRetornoNotas.Data))
            {
                if (objRetornoNotas.Data.ToUpper().Trim().Equals("TRUE"))
                {
                    objRetorno.Data = true;
                    objRetorno.HasError = false;
                    objRetorno.Error = null;
                }
                else if (objRetornoNotas.Data.ToUpper().Trim().Contains("ERROR"))
                {
                    // Deserialization uses the original text, not the uppercased copy, so property
                    // names and the message keep their case.
                    var objError = JsonHttpClient.Deserialize<RetornoGenericoDto>(objRetornoNotas.Data);

                    objRetorno.Error = new Error() { UserMessage = objError.Error };
                    objRetorno.Data = false;
                    objRetorno.HasError = true;
                }
            }

            return objRetorno;
        }

        /// <summary>
        /// Same interpretation of the raw reply as
        /// AtualizarControleEntregaNotaFiscalPedidoECommerce. Here the logger is forwarded, so
        /// PostDynamic logs the endpoint and the payload.
        /// </summary>
        public ResponseMuDto<bool> RegistrarEntregaPedidoECommerce(RegistrarEntregaDto dados, Serilog.Core.Logger log = null)
        {
            var objRetornoNotas = PostDynamic<RegistrarEntregaDto>("fiscal/confirmarEntregaExpedicao", dados, log);

            ResponseMuDto<bool> objRetorno = new ResponseMuDto<bool>();

            if (objRetornoNotas != null && !string.IsNullOrEmpty(objRetornoNotas.Data))
            {
                if (objRetornoNotas.Data.ToUpper().Trim().Equals("TRUE"))
                {
                    objRetorno.Data = true;
                    objRetorno.HasError = false;
                    objRetorno.Error = null;
                }
                else if (objRetornoNotas.Data.ToUpper().Trim().Contains("ERROR"))
                {
                    var objError = JsonHttpClient.Deserialize<RetornoGenericoDto>(objRetornoNotas.Data);

                    objRetorno.Error = new Error() { UserMessage = objError.Error };
                    objRetorno.Data = false;
                    objRetorno.HasError = true;
                }
            }

            return objRetorno;
        }

        public ResponseMuDto<bool> GerarControleIntegracaoNotaFiscalPedidoECommerce(DTO.Geral.ControleIntegracaoNotaFiscalPedidoDto dados)
        {
            string chamada = "fiscal/NotaFiscalECommerce";

            return PostComResponse<bool, DTO.Geral.ControleIntegracaoNotaFiscalPedidoDto>(chamada, dados);
        }

        /// <summary>
        /// A validation query is sent as a GET through the SemResponse helper, with the data
        /// encoded by ToQueryString.
        /// </summary>
        public ResponseMuDto<ObterInconsistenciasPedidoDto> ObterInconsistenciasPedidoERP(ValidarPendenciasDto dados)
        {
            string chamada = "venda/orcamento/validarsemperguntas";

            return GetSemResponse<ObterInconsistenciasPedidoDto, ValidarPendenciasDto>(chamada, dados);
        }

        /// <summary>
        /// Uses PostSemResponse with its defaults: null values are serialized and the MU API with
        /// its query token is used.
        /// </summary>
        public ResponseMuDto<RetornoLiberarPendenciasDto> LiberarPendenciasPedidoERP(LiberarPendenciasDto dados)
        {
            string endPoint = "venda/orcamento/liberarpendenciassalvar";
            var retorno = PostSemResponse<RetornoLiberarPendenciasDto, LiberarPendenciasDto>(endPoint, dados);

            return retorno;
        }

        /// <summary>
        /// The methods from here to AlterarReferenciaPrincipal pass usarApiMu false. They call the
        /// enterprise base address and send the token in a header instead of the query string.
        /// </summary>
        public ResponseMuDto<PageMessageDto<ProdutoECommerceOutputDto>> ObterProdutosECommerceApiEnterpriseMU(ListarProdutosECommerceInputDto filtros, Serilog.Core.Logger log = null)
        {
            var endPoint = $"produtosECommerce/listar";
            var retorno = GetSemResponse<PageMessageDto<ProdutoECommerceOutputDto>, ListarProdutosECommerceInputDto>(endPoint, filtros, false, log);
            return retorno;
        }

        public ResponseMuDto<ProdutoECommerceOutputDto> ConverterEmProdutoECommerceComVariacao(int idProdutoECommerce, ConverterEmProdutoECommerceComVariacaoInputDto dados, Serilog.Core.Logger log = null)
        {
            // The product id is put into the path. Id 42 gives
            // "produtosECommerce/42/converterEmVariacao" on the enterprise base address.
            var endPoint = $"produtosECommerce/{idProdutoECommerce}/converterEmVariacao";
            var retorno = PatchSemResponse<ProdutoECommerceOutputDto, ConverterEmProdutoECommerceComVariacaoInputDto>(endPoint, dados, false, log);
            return retorno;
        }

        public ResponseMuDto<SkuProdutoECommerceOutputDto> AdicionarVariacao(int idProdutoECommerce, CadastrarAtualizarVariacaoInputDto dados, Serilog.Core.Logger log = null)
        {
            var endPoint = $"produtosECommerce/{idProdutoECommerce}/variacao";
            // The positional arguments are naoEnviarNulos false followed by usarApiMu false. Nulls
            // are serialized, and the request goes to the enterprise API.
            var retorno = PostSemResponse<SkuProdutoECommerceOutputDto, CadastrarAtualizarVariacaoInputDto>(endPoint, dados, false, false, log);
            return retorno;
        }

        public ResponseMuDto<GenericDeleteOutputDto> ExcluirVariacao(int idProdutoECommerce, int idVariacao, Serilog.Core.Logger log = null)
        {
            // Both ids are in the path. For example, product 42 and variation 7 give
            // "produtosECommerce/42/variacao/7", with no query string.
            var endPoint = $"produtosECommerce/{idProdutoECommerce}/variacao/{idVariacao}";
            var retorno = DeleteSemResponse<GenericDeleteOutputDto>(endPoint, false, log);
            return retorno;
        }

        public ResponseMuDto<ProdutoECommerceOutputDto> AtualizarProdutoECommerce(int idProdutoECommerce, CadastrarAtualizarProdutoECommerceInputDto dados, Serilog.Core.Logger log = null)
        {
            // Uses PATCH, so only the properties set in dados are sent to the product.
            var endPoint = $"produtosECommerce/{idProdutoECommerce}";
            var retorno = PatchSemResponse<ProdutoECommerceOutputDto, CadastrarAtualizarProdutoECommerceInputDto>(endPoint, dados, false, log);
            return retorno;
        }

        public ResponseMuDto<ProdutoECommerceOutputDto> AlterarReferenciaPrincipal(int idProdutoECommerce, AlterarReferenciaPrincipalInputDto dados, Serilog.Core.Logger log = null)
        {
            var endPoint = $"produtosECommerce/{idProdutoECommerce}/alterarReferencia";
            var retorno = PatchSemResponse<ProdutoECommerceOutputDto, AlterarReferenciaPrincipalInputDto>(endPoint, dados, false, log);
            return retorno;
        }

        /// <summary>
        /// Reads the MU API versions. The URL carries no token parameter, and the retry after a 401
        /// calls the same URL. This method takes a Serilog.ILogger, unlike the Logger parameters
        /// elsewhere, and logs through it directly.
        /// </summary>
        public ResponseMuDto<VersaoMuApiDto> ObterVersaoApi(Serilog.ILogger log)
        {
            VersaoMuApiDto muResult = null;

            string chamada = _urlBaseApiMu + "comum/obterversoes";

            try
            {
                log.Information("Obtendo versão API MU.");

                muResult = JsonHttpClient.GetAsync<VersaoMuApiDto>(new Uri(chamada)).Result;
            }
            catch (AggregateException ex)
            {
                try
                {
                    // Non-401 exceptions are rethrown from inside the predicate. The catch below
                    // logs them with their stack trace and returns a HasError result.
                    ex.Handle((inner) =>
                    {
                        if (inner is UnauthorizedAccessException)
                        {
                            if (log != null)
                            {
                                log.Information("UnauthorizedAccessException");
                            }

                            _muRepositoryBase.ObterTokenApi();

                            muResult = JsonHttpClient.GetAsync<dynamic>(new Uri(chamada)).Result;
                            return true;
                        }

                        throw ex;
                    });
                }
                catch (Exception exInterna)
                {
                    string mensagemErro = "Erro: " + exInterna.Message + " | Stack: " + exInterna.StackTrace;
                    log.Error(mensagemErro);

                    return new ResponseMuDto<VersaoMuApiDto>()
                    {
                        HasError = true,
                        Error = new Error() { UserMessage = mensagemErro },
                        Data = null,
                        StringChamadaApi = chamada
                    };
                }

                // This runs only when the first call failed and the retry succeeded. A success on
                // the first call goes straight to the return below without logging the versions.
                log.Information("Versão API: " + muResult.VersaoAplicacao + " | Versão DLL: " + muResult.VersaoDll);
            }
            return new ResponseMuDto<VersaoMuApiDto>()
            {
                HasError = false,
                Error = null,
                Data = muResult,
                StringChamadaApi = chamada
            };
        }

        /// <summary>
        /// Reads and deletes below use the same endpoint and the same FiltroCategoriaDto filter.
        /// Only the HTTP method differs.
        /// </summary>
        public ResponseMuDto<CategoriaECommerceDto> ObterCategoriaPorCodigoIdIderis(FiltroCategoriaDto filtro)
        {
            string chamada = "produto/CategoriaECommerce";

            return GetComResponse<CategoriaECommerceDto, FiltroCategoriaDto>(chamada, filtro, null);
        }

        /// <summary>
        /// DeleteComResponse sends the filter as query parameters, so the category to delete is
        /// identified by the filter values and not by the path.
        /// </summary>
        public ResponseMuDto<bool> DeletarCategoriaPorCodigoIdIderis(FiltroCategoriaDto filtro)
        {
            string chamada = "produto/CategoriaECommerce";

            return DeleteComResponse<bool, FiltroCategoriaDto>(chamada, filtro, null);
        }

        public ResponseMuDto<DadosAdicionaisProdutoECommerceDto> ObterSubCategoriaPorCodigoIdIderis(FiltroCategoriaDto filtro)
        {
            string chamada = "produto/SubCategoriaECommerce";

            return GetComResponse<DadosAdicionaisProdutoECommerceDto, FiltroCategoriaDto>(chamada, filtro, null);
        }

        public ResponseMuDto<bool> DeletarSubCategoriaPorCodigoIdIderis(FiltroCategoriaDto filtro)
        {
            string chamada = "produto/SubCategoriaECommerce";

            return DeleteComResponse<bool, FiltroCategoriaDto>(chamada, filtro, null);
        }

        /// <summary>
        /// The id goes into the query string through the filter object, not into the path, so the
        /// request targets "produto/FilaIntegracaoECommerce/" followed by the token and the id
        /// parameter.
        /// </summary>
        public ResponseMuDto<bool> DeletarFilaIntegracaoEcommerce(int idFilaIntegracaoEcommerce, Serilog.Core.Logger log = null)
        {
            string chamada = $"produto/FilaIntegracaoECommerce/";

            return DeleteComResponse<bool, DTO.Filtros.FiltroDeletarFilaIntegracaoECommerce>(chamada, new DTO.Filtros.FiltroDeletarFilaIntegracaoECommerce() { id = idFilaIntegracaoEcommerce }, null);
        }
    }
}
