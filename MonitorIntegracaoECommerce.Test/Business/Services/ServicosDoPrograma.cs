using Microsoft.Extensions.DependencyInjection;
using MonitorIntegracaoECommerce.Business.Interfaces;
using MonitorIntegracaoECommerce.Configuration;

namespace MonitorIntegracaoECommerce.Test.Business.Services
{
    internal static class ServicosDoPrograma
    {
        // Os serviços ligados como o programa os liga (DependencyInjectionConfig), com os parâmetros e a lista de
        // status do Ideris carregados como Main.StartUp faz antes de iniciar as integrações.
        public static ServiceProvider Iniciar()
        {
            // Each call builds a new container, so no singleton carries over from one test to
            // another.
            var services = new ServiceCollection();
            DependencyInjectionConfig.ResolveDependencies(services);
            var provider = services.BuildServiceProvider();

            var parametrizacaoService = provider.GetRequiredService<IParametrizacaoService>();
            // Both dictionaries are filled before the provider is returned, so every service
            // resolved from it already sees them.
            parametrizacaoService.GerarDicionarioDeParametros();
            parametrizacaoService.GerarDicionarioStatusIntegradorIderis();

            return provider;
        }
    }
}
