/*
 * Sends JSON HTTP requests through one shared HttpClient and turns the replies into typed results
 * or exceptions. Each verb helper builds its request with MontarRequisicao and sends it through
 * EnviarAsync. EnviarAsync maps 401, 429, 400 and other non-success codes to exceptions, then
 * Deserializar parses the body and can copy the raw text into a holder supplied by the caller.
 * PostAsyncNoEnsure checks only 401 and 429. ToQueryString builds query strings from an object's
 * public properties.
 */
using MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO;
using MonitorIntegracaoECommerce.Infrastructure.MU.DTO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace MonitorIntegracaoECommerce.Helpers
{
    public static class JsonHttpClient
    {
        /// <summary>
        /// Static and shared by every call, so its five-minute timeout applies to all requests made
        /// through this class.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };

        /// <summary>
        /// Only GetAsync lets the caller set the api label used in the error log; the other verbs
        /// log as MU. retorno and retornoApi receive the raw body even when it is empty.
        /// </summary>
        public static async Task<R> GetAsync<R>(Uri uri, string contentType = "application/json", AuthenticationHeaderValue bearerToken = null, JsonRetorno retorno = null, RetornoApiMuDto retornoApi = null, Logger log = null, string api = "MU")
        {
            var json = await EnviarAsync(HttpMethod.Get, uri, null, contentType, bearerToken, log, api);
            return Deserializar<R>(json, retorno, retornoApi);
        }

        public static async Task<R> PostAsync<T, R>(Uri uri, T data, string contentType = "application/json", AuthenticationHeaderValue bearerToken = null, RetornoApiMuDto retornoApi = null, Logger log = null)
        {
            var json = await EnviarAsync(HttpMethod.Post, uri, data, contentType, bearerToken, log);
            return Deserializar<R>(json, null, retornoApi);
        }

        /// <summary>
        /// Put and Delete take no raw-body holder, so their callers get only the deserialized
        /// result.
        /// </summary>
        public static async Task<R> PutAsync<T, R>(Uri uri, T data, string contentType = "application/json", AuthenticationHeaderValue bearerToken = null, Logger log = null)
        {
            var json = await EnviarAsync(HttpMethod.Put, uri, data, contentType, bearerToken, log);
            return Deserializar<R>(json, null, null);
        }

        public static async Task<R> PatchAsync<T, R>(Uri uri, T data, string contentType = "application/json", AuthenticationHeaderValue bearerToken = null, RetornoApiMuDto retornoApi = null, Logger log = null)
        {
            var json = await EnviarAsync(new HttpMethod("PATCH"), uri, data, contentType, bearerToken, log);
            return Deserializar<R>(json, null, retornoApi);
        }

        public static async Task<R> DeleteAsync<R>(Uri uri, string contentType = "application/json", AuthenticationHeaderValue bearerToken = null, Logger log = null)
        {
            var json = await EnviarAsync(HttpMethod.Delete, uri, null, contentType, bearerToken, log);
            return Deserializar<R>(json, null, null);
        }

        /// <summary>
        /// Returns the body for every status except 401 and 429. A 400 or 5xx reply does not throw
        /// here, so the caller must inspect the content.
        /// </summary>
        public static async Task<string> PostAsyncNoEnsure<T>(Uri uri, T data, string contentType = "application/json", AuthenticationHeaderValue bearerToken = null, Logger log = null)
        {
            using (var resposta = await _httpClient.SendAsync(MontarRequisicao(HttpMethod.Post, uri, data, contentType, bearerToken)))
            {
                var json = await resposta.Content.ReadAsStringAsync();
                VerificarAutorizacaoELimite(resposta, json);
                return json;
            }
        }

        /// <summary>
        /// Turns each non-null public property into name=value, with one pair per element for a
        /// collection that is not a string. For example, {Pagina=2, Ids=[3,4]} with concatenar true
        /// gives "&amp;Pagina=2&amp;Ids=3&amp;Ids=4". A null input, a string input or an object
        /// whose properties are all null gives an empty string.
        /// </summary>
        public static string ToQueryString(object filtros, bool concatenar = true)
        {
            if (filtros == null || filtros is string)
            {
                return string.Empty;
            }

            var parametros = new List<string>();
            foreach (var propriedade in filtros.GetType().GetProperties())
            {
                var valor = propriedade.GetValue(filtros);
                if (valor == null)
                {
                    continue;
                }

                var valores = valor is IEnumerable lista && !(valor is string) ? lista.Cast<object>() : new[] { valor };
                parametros.AddRange(valores.Select(v => $"{propriedade.Name}={Uri.EscapeDataString(FormatarValor(v))}"));
            }

            if (parametros.Count == 0)
            {
                return string.Empty;
            }

            // concatenar true starts the result with "&" to append to an existing query; false
            // starts it with "?".
            return (concatenar ? "&" : "?") + string.Join("&", parametros);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Dates use the same second-precision pattern that the product filter uses, and booleans
        /// are lowercase. Other formattable values use the invariant culture, so 1.5m always gives
        /// "1.5" whatever the machine's culture.
        /// </summary>
        private static string FormatarValor(object valor)
        {
            switch (valor)
            {
                case DateTime data:
                    return data.ToString("yyyy-MM-ddTHH:mm:ss");
                case bool booleano:
                    return booleano ? "true" : "false";
                case IFormattable formatavel:
                    return formatavel.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
                default:
                    return valor.ToString();
            }
        }

        private static HttpRequestMessage MontarRequisicao(HttpMethod metodo, Uri uri, object data, string contentType, AuthenticationHeaderValue bearerToken)
        {
            var requisicao = new HttpRequestMessage(metodo, uri);
            if (bearerToken != null)
            {
                requisicao.Headers.Authorization = bearerToken;
            }

            if (data != null)
            {
                // A string payload is sent unchanged as already-serialized JSON. Any other payload
                // is serialized with Json.NET.
                var json = data as string ?? JsonConvert.SerializeObject(data);
                requisicao.Content = new StringContent(json, Encoding.UTF8, contentType ?? "application/json");
            }

            return requisicao;
        }

        private static async Task<string> EnviarAsync(HttpMethod metodo, Uri uri, object data, string contentType, AuthenticationHeaderValue bearerToken, Logger log, string api = "MU")
        {
            using (var resposta = await _httpClient.SendAsync(MontarRequisicao(metodo, uri, data, contentType, bearerToken)))
            {
                var json = await resposta.Content.ReadAsStringAsync();
                // 401 and 429 are checked before 400 so that they surface as their own exception
                // types.
                VerificarAutorizacaoELimite(resposta, json);

                if (resposta.StatusCode == HttpStatusCode.BadRequest)
                {
                    throw new BadRequestException(ObterMensagem(json));
                }

                if (!resposta.IsSuccessStatusCode)
                {
                    // The error is logged only when a logger was passed in. The status code is
                    // kept in the exception's Data under "StatusCode".
                    log?.Error($"[API {api}] [{metodo}] {uri} - {(int)resposta.StatusCode}: {json}");
                    var erro = new HttpRequestException(json);
                    erro.Data["StatusCode"] = resposta.StatusCode;
                    throw erro;
                }

                return json;
            }
        }

        private static void VerificarAutorizacaoELimite(HttpResponseMessage resposta, string json)
        {
            if (resposta.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException(ObterMensagem(json));
            }

            if ((int)resposta.StatusCode == 429)
            {
                throw new TooManyRequestsException(ObterMensagem(json));
            }
        }

        /// <summary>
        /// Looks in a JSON object body for Message, message, Error or error, in that order. When
        /// the value found is an object, it returns that object's UserMessage or, failing that, its
        /// JSON text; for example {"error":{"UserMessage":"x"}} gives "x". An empty body, non-JSON,
        /// a body that is not an object, or no match returns the body unchanged.
        /// </summary>
        private static string ObterMensagem(string json)
        {
            try
            {
                if (JToken.Parse(json) is JObject objeto)
                {
                    var mensagem = objeto["Message"] ?? objeto["message"] ?? objeto["Error"] ?? objeto["error"];
                    if (mensagem != null)
                    {
                        return mensagem.Type == JTokenType.Object ? (string)(mensagem["UserMessage"] ?? mensagem.ToString()) : (string)mensagem;
                    }
                }
            }
            catch (JsonException)
            { }

            return json;
        }

        /// <summary>
        /// The raw body is copied into the holders before any parsing, so they are filled even when
        /// the result is default.
        /// </summary>
        private static R Deserializar<R>(string json, JsonRetorno retorno, RetornoApiMuDto retornoApi)
        {
            if (retorno != null)
            {
                retorno.Json = json;
            }

            if (retornoApi != null)
            {
                retornoApi.dado = json;
            }

            // An empty or whitespace body gives default(R), for example null for a class or 0 for
            // an int.
            if (string.IsNullOrWhiteSpace(json))
            {
                return default;
            }

            // When R is string and the body is not a quoted JSON string, the raw text is returned
            // unparsed, so plain-text replies still work.
            if (typeof(R) == typeof(string) && !json.TrimStart().StartsWith("\""))
            {
                return (R)(object)json;
            }

            return JsonConvert.DeserializeObject<R>(json);
        }
    }
}
