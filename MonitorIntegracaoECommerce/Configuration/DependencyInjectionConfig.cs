/*
 * Builds the application's service container: one AutoMapper instance, one Serilog logger that
 * also becomes the static Log.Logger, and the repository and service registrations with their
 * lifetimes. It runs once at startup as an extension on IServiceCollection and returns the same
 * collection, so more registrations can chain after it.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using MonitorIntegracaoECommerce.Business.Interfaces;
using MonitorIntegracaoECommerce.Business.Services;
using MonitorIntegracaoECommerce.Helpers;
using MonitorIntegracaoECommerce.Infrastructure.Ideris;
using MonitorIntegracaoECommerce.Infrastructure.MU;
using Serilog;

namespace MonitorIntegracaoECommerce.Configuration
{
    public static class DependencyInjectionConfig
    {
        public static IServiceCollection ResolveDependencies(this IServiceCollection services)
        {
            // The mapping configuration is compiled once here and shared as a singleton, so every
            // consumer of IMapper sees the same MappingProfile maps.
            IMapper mapper = new MapperConfiguration(mc =>
            {
                mc.AddProfile(new MappingProfile());
            }).CreateMapper();

            services.AddSingleton(mapper);

            // The minimum level Debug lets events into the pipeline, but the file sink writes only
            // Information and above; {Date} in the file name starts a new file each day.
            ILogger logger = new LoggerConfiguration()
                               .MinimumLevel.Debug()
                               .WriteTo.RollingFile(TextHelper.ObterCaminhoLogs() + "LogOperacao-{Date}.txt", Serilog.Events.LogEventLevel.Information, "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message}{NewLine}{Exception}")
                               .CreateLogger();

            services.AddSingleton(logger);
            // Setting the static logger as well makes code that calls Log directly write to the
            // same daily file as code that receives ILogger by injection.
            Log.Logger = logger;

            // Repositórios
            services.AddScoped<IMURepository, MURepository>();
            services.AddScoped<IIderisRepository, IderisRepository>();

            // Infra
            services.AddSingleton<IMURepositoryBase, MURepositoryBase>();

            // Serviços
            services.AddTransient<ICategoriaService, CategoriaService>();
            services.AddTransient<IDepartamentoService, DepartamentoService>();
            services.AddTransient<IMarcaService, MarcaService>();
            services.AddTransient<IProdutoService, ProdutoService>();
            services.AddTransient<ISituacaoPedidoService, SituacaoPedidoService>();
            services.AddTransient<IEstoqueService, EstoqueService>();
            services.AddTransient<IPedidoService, PedidoService>();
            services.AddTransient<IEntregasErpService, EntregasErpService>();
            services.AddTransient<IEntregasIntegradorService, EntregasIntegradorService>();
            services.AddSingleton<IParametrizacaoService, ParametrizacaoService>();
            services.AddSingleton<IVerificarVersaoApiService, VerificarVersaoApiService>();


            return services;
        }
    }
}
