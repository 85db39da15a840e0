/*
 * Entry point that builds the dependency-injection container and reads command-line switches
 * choosing console mode and which integrations to enable. It then constructs the Main object from
 * the resolved services. With the console switch it calls StartUp directly; otherwise it hands
 * Main to the Windows service host and blocks until the service stops. Both paths flush the static
 * Serilog logger and return 0, while a failure before the service host starts is logged and
 * returns -1.
 */
using Microsoft.Extensions.DependencyInjection;
using MonitorIntegracaoECommerce.Application;
using MonitorIntegracaoECommerce.Business.Interfaces;
using MonitorIntegracaoECommerce.Configuration;

using Serilog;
using System;
using System.ServiceProcess;

namespace MonitorIntegracaoECommerce
{
    class Program
    {
        static int Main(string[] args)
        {
            // Every flag starts false and is only set to true by a matching argument, so each flag
            // passed to Main is true only when its code appeared in args. isServicoRodando instead
            // tracks whether control is inside ServiceBase.Run.
            bool bConsole = false,
                isServicoRodando = false,
                isRun = false,
                isCategoria = false,
                isDepartamento = false,
                isMarca = false,
                isProduto = false,
                isEstoque = false,
                isPedido = false,
                isEntregaExpedicao = false,
                isEntregaIntegrador = false,
                isSituacaoPedido = false;
            // These calls run outside the try, so an exception while registering or building
            // services is not handled by the catch below.
            var services = new ServiceCollection();

            ConfigureServices(services);

            var serviceProvider = services.BuildServiceProvider();

            try
            {
                foreach (var appArgument in args)
                {
                    // Arguments match exactly and case-sensitively, unknown ones are ignored, and
                    // repeats change nothing. For example, "-c PED X" sets bConsole, isPedido and
                    // isRun.
                    switch (appArgument)
                    {
                        case "-c":
                        case "-console":
                            bConsole = true;
                            break;
                        case "CAT":
                            isCategoria = true;
                            break;
                        case "DEP":
                            isDepartamento = true;
                            break;
                        case "MAR":
                            isMarca = true;
                            break;
                        case "PRD":
                            isProduto = true;
                            break;
                        case "EST":
                            isEstoque = true;
                            break;
                        case "PED":
                            isPedido = true;
                            break;
                        case "SPD":
                            isSituacaoPedido = true;
                            break;
                        case "EMU":
                            isEntregaExpedicao = true;
                            break;
                        case "EIN":
                            isEntregaIntegrador = true;
                            break;
                        case "X":
                            isRun = true;
                            break;
                    }
                }

                // GetRequiredService throws if a service is not registered; that lands in the
                // catch and returns -1 before either mode starts.
                var Main = new Main(isCategoria, isDepartamento, isMarca, isProduto, isEstoque, isPedido, isSituacaoPedido, isEntregaExpedicao, isEntregaIntegrador,
                    isRun,
                    serviceProvider.GetRequiredService<ICategoriaService>(),
                    serviceProvider.GetRequiredService<IDepartamentoService>(),
                    serviceProvider.GetRequiredService<IMarcaService>(),
                    serviceProvider.GetRequiredService<IProdutoService>(),
                    serviceProvider.GetRequiredService<IEstoqueService>(),
                    serviceProvider.GetRequiredService<IPedidoService>(),
                    serviceProvider.GetRequiredService<IEntregasErpService>(),
                    serviceProvider.GetRequiredService<IEntregasIntegradorService>(),
                    serviceProvider.GetRequiredService<ISituacaoPedidoService>(),
                    serviceProvider.GetRequiredService<IParametrizacaoService>(),
                    serviceProvider.GetRequiredService<ILogger>(),
                    serviceProvider.GetRequiredService<IVerificarVersaoApiService>());

                // Console mode runs Main in this process without the service host; the log line
                // follows once StartUp returns.
                if (bConsole)
                {
                    Main.StartUp();

                    Log.Information("Serviço parado com sucesso.");
                }
                else
                {
                    // Set just before ServiceBase.Run so the catch can tell a failure inside the
                    // service host from a startup failure.
                    isServicoRodando = true;
                    // Setta as configurações das threads
                    Main.SetRodarTodasThreads();
                    // Blocks until the service is stopped, and only then is the flag cleared.
                    ServiceBase.Run(Main);
                    isServicoRodando = false;
                }

                Log.CloseAndFlush();

                return 0;
            }
            catch (Exception ex)
            {
                // Exceptions escaping the service host are rethrown rather than logged and turned
                // into -1.
                if (isServicoRodando) throw;

                Log.Error(ex, "Serviço parado com erro." + ex.Message);

                // In console mode the window is held open until a key is pressed, so the error
                // stays readable.
                if (bConsole)
                {
                    Log.Information("Pressione uma tecla para encerrar.");
                    Console.ReadKey(true);
                }

                Log.CloseAndFlush();

                return -1;
            }
        }

        /// <summary>
        /// All registrations live in DependencyInjectionConfig; this only forwards the collection
        /// to it.
        /// </summary>
        public static void ConfigureServices(IServiceCollection services)
        {
            DependencyInjectionConfig.ResolveDependencies(services);
        }
    }
}
