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
    public class CategoriaServiceTest
    {
        [Fact]
        public void BuscarCategorias()
        {
            // Arrange: cenário CAT do stubs/seed.json (55 categorias no Ideris, duas páginas de 50)
            var provider = ServicosDoPrograma.Iniciar();

            var categoriaService = provider.GetRequiredService<ICategoriaService>();
            PlataformaIntegradorECommerce? finalizada = null;
            categoriaService.OnFinalizar += plataforma => finalizada = plataforma;

            // Act
            categoriaService.BuscarCategorias();

            // Assert
            var muRepository = provider.GetRequiredService<IMURepository>();
            var oidPlataforma = provider.GetRequiredService<IIderisRepository>().ObterOidPlataforma();
            CategoriaECommerceDto Categoria(int codigo) =>
                muRepository.ObterCategoriaPorCodigoIdIderis(new FiltroCategoriaDto { Codigo = codigo, OidPlataforma = oidPlataforma }).Data;
            DadosAdicionaisProdutoECommerceDto SubCategoria(int codigo) =>
                muRepository.ObterSubCategoriaPorCodigoIdIderis(new FiltroCategoriaDto { Codigo = codigo, OidPlataforma = oidPlataforma }).Data;

            Assert.Equal(PlataformaIntegradorECommerce.Ideris, finalizada);

            // Pais no Ideris são categorias: 10 já estava na MU, 30 é nova, 20 estava como subcategoria
            foreach (var codigo in new[] { 10, 20, 30 })
            {
                Assert.NotNull(Categoria(codigo));
                Assert.Null(SubCategoria(codigo));
            }

            // As demais são subcategorias: 101 já estava, 119 é nova, 150 estava como categoria, 152 vem na 2ª página
            foreach (var codigo in new[] { 101, 119, 150, 152 })
            {
                Assert.Null(Categoria(codigo));
                Assert.NotNull(SubCategoria(codigo));
            }

            Assert.Equal("Casa", Categoria(20).Descricao);
            Assert.Equal("Varas de pesca", SubCategoria(152).Descricao);
        }
    }
}
