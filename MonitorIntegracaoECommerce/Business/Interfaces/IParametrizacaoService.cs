/*
 * Contract for parameter lookups, duplicate-parameter checks and platform settings used by the
 * integration jobs. Main calls GerarDicionarioDeParametros and
 * GerarDicionarioStatusIntegradorIderis during startup, before any worker thread starts, so both
 * dictionaries are built before the workers run.
 */
using MonitorIntegracaoECommerce.Enums;
using MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO;
using MonitorIntegracaoECommerce.Infrastructure.MU.DTO;
using System.Collections.Generic;

namespace MonitorIntegracaoECommerce.Business.Interfaces
{
    public interface IParametrizacaoService
    {
        ParametrizacoesECommerceDto ObterParametrizacaoIderis(string parametro, int oidFilial, ObjetoIntegracaoECommerce objetoIntegracao);

        void VerificarDuplicidadeParametros(string valorParametro1,
                                            string valorParametro2,
                                            string parametro1,
                                            string parametro2,
                                            ObjetoIntegracaoECommerce objetoIntegracao);

        string ObterNomeParametroMU(string parametro);

        void GerarDicionarioDeParametros();

        /// <summary>
        /// The result is nullable, so callers must allow for null.
        /// </summary>
        ParametrizacoesECommerceDto? ObterParametrizacao(string nomeInternoParametro);

        PlataformaECommerceDto ObterConfiguracaoPlataformaIderis(bool buscarApi);

        void GerarDicionarioStatusIntegradorIderis();

        List<StatusPedidoIderisDto> ObterListaStatusIntegradorIderis(bool buscarApi);
    }
}
