/*
 * Runs the department job against the seeded data. It proves each Ideris department reached MU by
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
    public class DepartamentoServiceTest
    {
        [Fact]
        public void BuscarDepartamentos()
        {
            // Arrange: cenário DEP do stubs/seed.json (Ideris 8, 9, 10; o 8 já está na MU)
            var provider = ServicosDoPrograma.Iniciar();

            var departamentoService = provider.GetRequiredService<IDepartamentoService>();
            PlataformaIntegradorECommerce? finalizada = null;
            departamentoService.OnFinalizar += plataforma => finalizada = plataforma;

            // Act
            departamentoService.BuscarDepartamentos();

            // Assert: a MU recusa gravar de novo cada departamento do Ideris porque ele já está cadastrado
            var muRepository = provider.GetRequiredService<IMURepository>();
            var oidPlataforma = provider.GetRequiredService<IIderisRepository>().ObterOidPlataforma();

            Assert.Equal(PlataformaIntegradorECommerce.Ideris, finalizada);

            // Department 8 was already in MU before the run, so its refusal holds either way; 9
            // and 10 only pass if the job added them.
            foreach (var (codigo, descricao) in new[] { (8, "Geral"), (9, "Ferramentas"), (10, "Utilidades domésticas") })
            {
                // The write itself is the probe: it sends the same code, description and platform
                // oid for each department.
                var regravacao = muRepository.GravarDepartamentoProdutoECommerceApiMU(new DadosAdicionaisProdutoECommerceDto
                {
                    Codigo = codigo,
                    Descricao = descricao,
                    OidPlataforma = oidPlataforma
                });

                Assert.True(regravacao.HasError);
                // The check matches part of MU's own message text, so a change to that wording
                // breaks the test even when the department exists.
                Assert.Contains("já cadastrada para", regravacao.Error.UserMessage);
            }
        }
    }
}
