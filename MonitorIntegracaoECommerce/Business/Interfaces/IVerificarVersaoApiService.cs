/*
 * Contract for the startup check that compares the MU API version with an accepted minimum.
 */
using Serilog;

namespace MonitorIntegracaoECommerce.Business.Interfaces
{
    public interface IVerificarVersaoApiService
    {
        void Executar(ILogger logger, string versaoAceita);
    }
}
