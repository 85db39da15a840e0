/*
 * Runs the brand job against the seeded data. It proves each of the four Ideris brands is in MU by
 * trying to save it again and expecting MU's duplicate refusal.
 */
using Microsoft.Extensions.DependencyInjection;
using MonitorIntegracaoECommerce.Business.Interfaces;
using MonitorIntegracaoECommerce.Enums;
using MonitorIntegracaoECommerce.Infrastructure.Ideris;
using MonitorIntegracaoECommerce.Infrastructure.MU;
using MonitorIntegracaoECommerce.Infrastructure.MU.DTO;
using Xunit;

namespace MonitorIntegracaoECommerce.Test.Business.Services
{
    [Collection(JobsContraOStub.Nome)]
    public class MarcaServiceTest
    {
        [Fact]
        public void BuscarMarcas()
        {
            // Arrange: cenário MAR do stubs/seed.json (Ideris 1 a 4; a 1 já está na MU)
            var provider = ServicosDoPrograma.Iniciar();

            var marcaService = provider.GetRequiredService<IMarcaService>();
            PlataformaIntegradorECommerce? finalizada = null;
            marcaService.OnFinalizar += plataforma => finalizada = plataforma;

            // Act
            marcaService.BuscarMarcas();

            // Assert: a MU recusa gravar de novo cada marca do Ideris porque ela já está cadastrada
            var muRepository = provider.GetRequiredService<IMURepository>();
            var oidPlataforma = provider.GetRequiredService<IIderisRepository>().ObterOidPlataforma();

            Assert.Equal(PlataformaIntegradorECommerce.Ideris, finalizada);

            // Brand 1 was in MU before the run; 2 to 4 only pass if the job created them, with the
            // same descriptions used here.
            foreach (var (codigo, descricao) in new[] { (1, "Geral"), (2, "Bosch"), (3, "Tramontina"), (4, "Mondial") })
            {
                var regravacao = muRepository.GravarMarcaProdutoECommerceApiMU(new DadosAdicionaisProdutoECommerceDto
                {
                    Codigo = codigo,
                    Descricao = descricao,
                    OidPlataforma = oidPlataforma
                });

                Assert.True(regravacao.HasError);
                // The assertion matches a fragment of MU's message, so it depends on that wording
                // rather than on an error code.
                Assert.Contains("já cadastrada para", regravacao.Error.UserMessage);
            }
        }
    }
}
