/*
 * Sends GET, POST, PUT and DELETE calls to the Ideris API through JsonHttpClient and returns each
 * outcome as a ResultadoOperacao, so exceptions never reach the caller. Each public verb method
 * wraps its JsonHttpClient call, with the bearer header, in a lambda and passes it to Executar
 * along with a verb label used for logging. Executar unwraps the result and paging total on
 * success and turns any failure into ERRO. Only GET can pass naoDeserializar, which turns a 404
 * into an empty success.
 */
using MonitorIntegracaoECommerce.Enums;
using MonitorIntegracaoECommerce.Helpers;
using MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO;
using Serilog.Core;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace MonitorIntegracaoECommerce.Infrastructure.Ideris
{
    public class IderisHttpClient : IIderisHttpClient
    {
        public Task<ResultadoOperacao<ResultadoOperacaoIderis<R>>> GetAsync<R>(string url, AuthenticationHeaderValue authenticationHeader, Logger log = null, bool naoDeserializar = false)
        {
            // Only this call passes api: "Ideris" to JsonHttpClient; the other verbs leave that
            // argument at its default.
            return Executar<R>("GET", url, log, naoDeserializar, () => JsonHttpClient.GetAsync<IderisResultDto<R>>(new Uri(url), bearerToken: authenticationHeader, log: log, api: "Ideris"));
        }

        public Task<ResultadoOperacao<ResultadoOperacaoIderis<R>>> PostAsync<T, R>(string url, T input, AuthenticationHeaderValue authenticationHeader, Logger log = null)
        {
            return Executar<R>("POST", url, log, false, () => JsonHttpClient.PostAsync<T, IderisResultDto<R>>(new Uri(url), input, bearerToken: authenticationHeader, log: log));
        }

        public Task<ResultadoOperacao<ResultadoOperacaoIderis<R>>> PutAsync<T, R>(string url, T input, AuthenticationHeaderValue authenticationHeader, Logger log = null)
        {
            return Executar<R>("PUT", url, log, false, () => JsonHttpClient.PutAsync<T, IderisResultDto<R>>(new Uri(url), input, bearerToken: authenticationHeader, log: log));
        }

        public Task<ResultadoOperacao<ResultadoOperacaoIderis<R>>> DeleteAsync<R>(string url, AuthenticationHeaderValue authenticationHeader, Logger log = null)
        {
            return Executar<R>("DELETE", url, log, false, () => JsonHttpClient.DeleteAsync<IderisResultDto<R>>(new Uri(url), bearerToken: authenticationHeader, log: log));
        }

        /// <summary>
        /// The Uri is built inside the lambda, so a null or malformed url throws within the try
        /// below and comes back as ERRO instead of escaping. The 404 filter uses Enum.Equals, so
        /// ex.Data["StatusCode"] must hold an HttpStatusCode value, not a raw int, for it to match.
        /// </summary>
        private async Task<ResultadoOperacao<ResultadoOperacaoIderis<R>>> Executar<R>(string metodo, string url, Logger log, bool naoDeserializar, Func<Task<IderisResultDto<R>>> requisicao)
        {
            try
            {
                var retorno = await requisicao();

                // A null response still counts as SUCESSO, with Resultado left null. For example,
                // a response whose result is set but whose paging is null gives ObjetoRetorno =
                // result and Total = 0.
                return new ResultadoOperacao<ResultadoOperacaoIderis<R>>
                {
                    Status = StatusOperacao.SUCESSO,
                    Resultado = retorno == null ? null : new ResultadoOperacaoIderis<R>
                    {
                        ObjetoRetorno = retorno.result,
                        Total = retorno.paging?.Total ?? 0
                    }
                };
            }
            catch (HttpRequestException ex) when (naoDeserializar && HttpStatusCode.NotFound.Equals(ex.Data["StatusCode"]))
            {
                // 404: o recurso ainda não existe no Ideris (ex.: nota fiscal não enviada); outras falhas são erro.
                return new ResultadoOperacao<ResultadoOperacaoIderis<R>> { Status = StatusOperacao.SUCESSO };
            }
            catch (Exception ex)
            {
                // Logging is skipped when no logger is passed. The exception is not rethrown, so
                // callers must check Status.
                log?.Error($"[API Ideris] [{metodo}] {url} - Erro: {ex.Message}");

                return new ResultadoOperacao<ResultadoOperacaoIderis<R>>
                {
                    Status = StatusOperacao.ERRO,
                    Erro = new ErroOperacao { Mensagem = ex.Message }
                };
            }
        }
    }
}
