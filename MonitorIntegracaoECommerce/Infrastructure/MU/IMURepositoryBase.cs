/*
 * Declares what callers need from the MU repository: session setup, API tokens, a generic typed
 * GET, and state and branch lookups.
 */
using MonitorIntegracaoECommerce.Infrastructure.MU.DTO;
using System.Collections.Generic;

namespace MonitorIntegracaoECommerce.Infrastructure.MU
{
    public interface IMURepositoryBase
    {
        void Iniciar();

        TokenDto GetToken(bool gerarNovoToken = false);

        void ObterTokenApi();

        /// <summary>
        /// R is the payload type returned inside ResponseMuDto, and T is the type of the filter
        /// object sent with the request.
        /// </summary>
        ResponseMuDto<R> Get<R, T>(string endPoint, T filtros, bool usarApiMu = true, Serilog.Core.Logger log = null);

        ResponseMuDto<UfEstadoDto[]> ObterCadastroUfEstado();

        ResponseMuDto<FilialDadosBasicosDto[]> ObterListaDadosBasicosFiliais();

        Dictionary<string, UfEstadoDto> GetDicionarioEstados();
    }
}
