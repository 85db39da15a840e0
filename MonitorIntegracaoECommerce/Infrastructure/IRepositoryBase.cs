/*
 * Token handling shared by repositories: GetToken returns a TokenDto, with gerarNovoToken
 * defaulting to false.
 */
using MonitorIntegracaoECommerce.Helpers;
using MonitorIntegracaoECommerce.Infrastructure.MU.DTO;

namespace MonitorIntegracaoECommerce.Infrastructure
{
    public interface IRepositoryBase
    {
        TokenDto GetToken(bool gerarNovoToken = false);

        void ObterTokenApi();
    }
}
