/*
 * Async HTTP contract for the integrator's API. GET, POST, PUT and DELETE each take a URL and an
 * authentication header and return the response as R, wrapped in ResultadoOperacaoIderis inside
 * ResultadoOperacao. Logging uses a concrete Serilog Logger, which is optional and null by
 * default.
 */
using MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO;
using Serilog.Core;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace MonitorIntegracaoECommerce.Infrastructure.Ideris
{
    public interface IIderisHttpClient
    {
        Task<ResultadoOperacao<ResultadoOperacaoIderis<R>>> GetAsync<R>(string url, AuthenticationHeaderValue authenticationHeader, Logger log = null, bool naoDeserializar = false);

        Task<ResultadoOperacao<ResultadoOperacaoIderis<R>>> PostAsync<T, R>(string url, T input, AuthenticationHeaderValue authenticationHeader, Logger log = null);

        Task<ResultadoOperacao<ResultadoOperacaoIderis<R>>> PutAsync<T, R>(string url, T input, AuthenticationHeaderValue authenticationHeader, Logger log = null);

        Task<ResultadoOperacao<ResultadoOperacaoIderis<R>>> DeleteAsync<R>(string url, AuthenticationHeaderValue authenticationHeader, Logger log = null);
    }
}
