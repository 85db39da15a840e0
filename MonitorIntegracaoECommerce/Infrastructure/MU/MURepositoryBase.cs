/*
 * Sends GET requests to one of two configured API base URLs and keeps process-wide state shared by
 * every instance: the authentication token and a dictionary of states keyed by normalized name.
 * The constructor sets up two date-named file logs, then authenticates, then builds the
 * dictionary; that order matters because the dictionary is loaded through Get, which puts the
 * current token in the query. Get retries once with a fresh token when the call fails with
 * UnauthorizedAccessException and returns other AggregateException failures as a ResponseMuDto
 * with HasError set, while a failed authentication makes the constructor throw.
 */
using MonitorIntegracaoECommerce.Enums;
using MonitorIntegracaoECommerce.Helpers;
using MonitorIntegracaoECommerce.Infrastructure.MU.DTO;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Dynamic;
using System.Net.Http;

namespace MonitorIntegracaoECommerce.Infrastructure.MU
{
    public class MURepositoryBase : IMURepositoryBase, IRepositoryBase
    {
        /// <summary>
        /// Read once per process when the type is initialized; Get uses the first base when
        /// usarApiMu is true and the second otherwise.
        /// </summary>
        private static readonly string _urlBaseApiMu = ConfigurationManager.AppSettings["apiMU"];
        private static readonly string _urlBaseApiEnterpriseMu = ConfigurationManager.AppSettings["apiEnterpriseMU"];
        /// <summary>
        /// Static, so every instance shares one token; each new instance and each retry after an
        /// unauthorized response replace it.
        /// </summary>
        private static TokenDto _token;
        /// <summary>
        /// Shared dictionary, replaced on each successful build; stays null if no build has yet
        /// succeeded.
        /// </summary>
        private static Dictionary<string, UfEstadoDto> _dicionarioUfEstado;

        private Serilog.Core.Logger _logAutenticacao;
        private Serilog.Core.Logger _logDicionario;

        public MURepositoryBase()
        {
            ConfigurarLog();
            Iniciar();
        }

        /// <summary>
        /// Authenticates before building the dictionary because the state list is fetched with the
        /// token; both steps rewrite the shared static state.
        /// </summary>
        public void Iniciar()
        {
            ObterTokenApi();
            MontarDicionarioUfEstado();
        }

        /// <summary>
        /// Returns the cached token, authenticating again only when none is held, its Token is
        /// empty, or gerarNovoToken is true.
        /// </summary>
        public TokenDto GetToken(bool gerarNovoToken = false)
        {
            if ((_token == null || string.IsNullOrEmpty(_token.Token)) || gerarNovoToken)
            {
                ObterTokenApi();
            }

            return _token;
        }

        private void ConfigurarLog()
        {
            // The date is fixed when the logger is created, so an instance still running past
            // midnight keeps writing to the earlier day's file; slashes become underscores so the
            // name stays a valid file name.
            var dataLog = DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "_");
            // With no rolling interval and no roll-on-size option set, Serilog stops writing to a
            // file once it reaches 1 GiB (1024*1024*1024 bytes).
            _logAutenticacao = new LoggerConfiguration()
                 .WriteTo
                 .File(Helpers.TextHelper.ObterCaminhoLogs() + "LogAuth_" + dataLog + ".txt",
                 fileSizeLimitBytes: 1024 * 1024 * 1024, retainedFileCountLimit: 31,
                 outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}").CreateLogger();

            _logDicionario = new LoggerConfiguration()
                 .WriteTo
                 .File(Helpers.TextHelper.ObterCaminhoLogs() + "LogDicionarioEstados_" + dataLog + ".txt",
                 fileSizeLimitBytes: 1024 * 1024 * 1024, retainedFileCountLimit: 31,
                 outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}").CreateLogger();
        }

        public void ObterTokenApi()
        {
            _logAutenticacao?.Information("Efetuando autenticação API MU. Aguarde...");

            dynamic authentication = new ExpandoObject();
            authentication.Usuario = ConfigurationManager.AppSettings["loginApiMU"];
            authentication.Senha = ConfigurationManager.AppSettings["senhaApiMU"];

            // Blocks on Result, so a transport failure surfaces as AggregateException; the reply
            // is stored before it is checked, so a failed attempt still replaces the shared token.
            _token = JsonHttpClient.PostAsync<object, TokenDto>(new Uri(_urlBaseApiMu + "seguranca/autenticar"), authentication).Result;

            // Success needs a non-null reply with an empty Error; anything else is logged and
            // thrown with an inner exception naming the endpoint and user while masking the
            // password.
            if (_token != null && string.IsNullOrEmpty(_token.Error))
            {
                _logAutenticacao?.Information("Autenticação API MU efetuada com sucesso!");
            }
            else
            {
                _logAutenticacao?.Error("Ocorreu um problema na autenticação da API MU.: " + _token?.Error);

                throw new Exception("Ocorreu um problema na autenticação da API MU.", new Exception($"Erro: {_token?.Error} ||| Endpoint: {_urlBaseApiMu}seguranca/autenticar | Usuário: {authentication.Usuario} | Senha: ***"));
            }
        }

        private void MontarDicionarioUfEstado()
        {
            _logDicionario.Information($"Montando dicionario de Estados.");

            // Goes through Get with the token, so ObterTokenApi must have run first.
            var ufsEstados = ObterCadastroUfEstado();

            // An empty array is logged as an error yet still passes the next check, yielding an
            // empty dictionary; an error reply leaves the previous dictionary, or null, in place.
            if (ufsEstados.HasError || ufsEstados.Data == null || ufsEstados.Data.Length == 0)
                _logDicionario.Error($"Erro ao obter dados de Estados: {ufsEstados.Error?.UserMessage}");
            else
                _logDicionario.Information($"Dados de Estados obtidos com sucesso.");

            if (ufsEstados != null
                && !ufsEstados.HasError
                && ufsEstados.Data != null)
            {
                _dicionarioUfEstado = new Dictionary<string, UfEstadoDto>();
                foreach (var ufEstado in ufsEstados.Data)
                {
                    if (ufEstado.Nome.Trim() == "EXTERIOR")
                        continue;

                    // Keys are trimmed, upper-cased and passed through RemoverAcentos;
                    // Dictionary.Add throws ArgumentException if two names normalize to the same
                    // key.
                    _dicionarioUfEstado.Add(Helpers.TextHelper.RemoverAcentos(ufEstado.Nome.Trim().ToUpper()), ufEstado);
                }
            }

            _logDicionario.Information($"Dicionario de Estados criado com sucesso: [{_dicionarioUfEstado?.Count ?? 0}].");
        }

        public ResponseMuDto<R> Get<R, T>(string endPoint, T filtros, bool usarApiMu = true, Serilog.Core.Logger log = null)
        {
            dynamic muResult = null;
            Uri uriChamadaGet = null;
            try
            {
                // Only the usarApiMu base gets the token; for example comum/estados becomes that
                // base + comum/estados?token=<token>, followed by the filters' query string.
                string endPointAntigo = usarApiMu ? endPoint + "?token=" + _token.Token : endPoint;
                var hostApi = usarApiMu ? _urlBaseApiMu : _urlBaseApiEnterpriseMu;
                uriChamadaGet = new Uri(hostApi + endPointAntigo + JsonHttpClient.ToQueryString(filtros));

                // Blocking on Result wraps failures in AggregateException, the only type caught
                // below; other exceptions reach the caller.
                muResult = JsonHttpClient.GetAsync<R>(uriChamadaGet, "application/json", null, null, null, log).Result;
            }
            catch (AggregateException ex)
            {
                try
                {
                    // Handle runs the delegate per inner exception: true marks it handled, false
                    // makes Handle rethrow the rest, and a throw escapes; the outer catch turns
                    // both into an error response.
                    ex.Handle(delegate (Exception inner)
                    {
                        if (inner is UnauthorizedAccessException)
                        {
                            // Re-authenticates and retries once with a URI rebuilt around the new
                            // token; a failure in the retry escapes to the outer catch.
                            ObterTokenApi();

                            muResult = JsonHttpClient
                                .GetAsync<R>(new Uri((usarApiMu ? _urlBaseApiMu + endPoint + "?token=" + _token.Token : _urlBaseApiEnterpriseMu + endPoint) + JsonHttpClient.ToQueryString(filtros, true)))
                                .Result;

                            return true;
                        }
                        else if (inner is BadRequestException BadRequestExceptionInner)
                        {
                            throw new Exception($"[BadRequest: {uriChamadaGet}] - {BadRequestExceptionInner.Message}");
                        }

                        return false;
                    });
                }
                catch (Exception exBadRequest)
                {
                    // Data keeps whatever muResult held, which may be null.
                    return new ResponseMuDto<R>()
                    {
                        HasError = true,
                        Error = new Error()
                        {
                            UserMessage = exBadRequest.Message
                        },
                        Data = muResult,
                        StringChamadaApi = $"[API MU] {uriChamadaGet}"
                    };
                }
            }

            // Reached on first-try success or when every inner exception was handled by the retry.
            return new ResponseMuDto<R>()
            {
                HasError = false,
                Error = null,
                Data = muResult,
                StringChamadaApi = $"[API MU] {uriChamadaGet}"
            };
        }

        public ResponseMuDto<UfEstadoDto[]> ObterCadastroUfEstado()
        {
            return Get<UfEstadoDto[], string>("comum/estados", null);
        }

        public ResponseMuDto<FilialDadosBasicosDto[]> ObterListaDadosBasicosFiliais()
        {
            return Get<FilialDadosBasicosDto[], string>("empresa/filial/ListarFiliaisDadosBasicos", null);
        }

        /// <summary>
        /// Returns the shared dictionary itself, so a caller's changes affect every instance; null
        /// if it was never built.
        /// </summary>
        public Dictionary<string, UfEstadoDto> GetDicionarioEstados()
        {
            return _dicionarioUfEstado;
        }
    }
}
