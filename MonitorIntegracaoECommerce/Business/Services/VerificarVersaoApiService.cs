/*
 * Startup check that reads the MU API's version through IMURepository and rejects it when it is
 * lower than an accepted minimum. Every failure, whether from the repository or from the
 * comparison, is logged and rethrown as one exception telling the caller that the monitor cannot
 * start.
 */
using Serilog;
using System;
using MonitorIntegracaoECommerce.Infrastructure.MU;

namespace MonitorIntegracaoECommerce.Business.Services
{
    public class VerificarVersaoApiService : Interfaces.IVerificarVersaoApiService
    {
        #region Constructor
        private readonly IMURepository _muRepository;
        public VerificarVersaoApiService(IMURepository muRepository)
        {
            _muRepository = muRepository;
        }
        #endregion

        public void Executar(ILogger logger, string versaoAceita)
        {
            logger.Information("");
            logger.Information("Iniciando verificação de versão API MU.");
            try
            {
                var versaoApi = _muRepository.ObterVersaoApi(logger);
                // A repository error becomes an exception, which the catch below logs and rewraps.
                if (versaoApi.HasError)
                {
                    throw new Exception("Validação de Versão API: " + versaoApi.Error.UserMessage);
                }

                // A null version is treated as empty text.
                var arrayVersaoApi = (versaoApi.Data.VersaoAplicacao ?? "").Split('.');
                var arrayVersaoAceita = (versaoAceita ?? "").Split('.');

                // Each part is left-padded to a fixed width (3, 5 and 5 digits) so that text
                // comparison follows numeric order. For example, 5.17.4 gives 0050001700004 and
                // 5.9.0 gives 0050000900000, which sorts lower and is rejected.
                var versaoApiCompara = $"{arrayVersaoApi[0].PadLeft(3, '0')}{arrayVersaoApi[1].PadLeft(5, '0')}{arrayVersaoApi[2].PadLeft(5, '0')}";
                var versaoAceitaCompara = $"{arrayVersaoAceita[0].PadLeft(3, '0')}{arrayVersaoAceita[1].PadLeft(5, '0')}{arrayVersaoAceita[2].PadLeft(5, '0')}";

                var versaoNaoAceita = String.Compare(versaoApiCompara, versaoAceitaCompara) < 0;
                if (versaoNaoAceita)
                {
                    throw new Exception($"A versão atual da API MU ({versaoApi.Data.VersaoAplicacao}) é inferior a versão mínima aceita pelo monitor ({versaoAceita}).");
                }

                logger.Information($"Validação versão API executada com sucesso! Versão API: {versaoApi.Data.VersaoAplicacao}.");
            }
            catch (Exception ex)
            {
                logger.Error("Erro Ao verificar versão da API MU: " + ex.Message);
                throw new Exception("Não foi possível inicializar o Monitor Integração e-Commerce: " + ex.Message);
            }

        }
    }
}
