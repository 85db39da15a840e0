/*
 * Runs the category job against the seeded Ideris and MU data and checks which MU table each code
 * ends up in. The first test resolves the service from the program's own wiring and follows it
 * through both result pages. The second builds the service by hand over an intercepted Ideris
 * repository so that the second page fails. Both read results back through IMURepository lookups
 * keyed by Ideris code and platform oid, where a null Data means the code is absent from that
 * table.
 */
using System.Collections.Generic;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using MonitorIntegracaoECommerce.Business.Interfaces;
using MonitorIntegracaoECommerce.Business.Services;
using MonitorIntegracaoECommerce.Enums;
using MonitorIntegracaoECommerce.Infrastructure.Ideris;
using MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO;
using MonitorIntegracaoECommerce.Infrastructure.MU;
using MonitorIntegracaoECommerce.Infrastructure.MU.DTO;
using MonitorIntegracaoECommerce.Test.Infrastructure.Ideris;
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
            // finalizada stays null unless the job raises OnFinalizar, so the equality check below
            // proves the run reached its end and reported the Ideris platform.
            categoriaService.OnFinalizar += plataforma => finalizada = plataforma;

            // Act
            categoriaService.BuscarCategorias();

            // Assert
            var muRepository = provider.GetRequiredService<IMURepository>();
            var oidPlataforma = provider.GetRequiredService<IIderisRepository>().ObterOidPlataforma();
            // Each code is looked up in both MU tables: a parent must appear only as a category
            // and a child only as a subcategory, so a moved code left behind in its old table
            // fails one of the pair.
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

        [Fact]
        public void BuscarCategoriasComErroNaSegundaPagina()
        {
            // Arrange: a 1ª página traz só as categorias pai (as subcategorias viriam depois) e a 2ª página falha
            var provider = ServicosDoPrograma.Iniciar();
            var iderisRepository = provider.GetRequiredService<IIderisRepository>();
            var muRepository = provider.GetRequiredService<IMURepository>();

            var ideris = IderisRepositoryInterceptado.Criar(iderisRepository, (metodo, argumentos) =>
            {
                if (metodo != nameof(IIderisRepository.ObterListaCategorias))
                    return null;

                // Any first argument above zero, meaning a later page, gets an error result; zero
                // or less falls through to the real first page.
                if ((int)argumentos[0] > 0)
                    return new ResultadoOperacao<ResultadoOperacaoIderis<List<CategoriaIderisDto>>> { Status = StatusOperacao.ERRO, Erro = new ErroOperacao { Mensagem = "Serviço indisponível." } };

                // Calls the real repository, not the intercepted one, so the responder isn't
                // entered again; dropping every entry that has a parent leaves a list of parents
                // only.
                var primeiraPagina = iderisRepository.ObterListaCategorias();
                primeiraPagina.Resultado.ObjetoRetorno.RemoveAll(c => c.IdCategoriaPai != null);
                return primeiraPagina;
            });

            // Built directly because the provider would inject the unwrapped repository; the
            // mapper and MU repository still come from the program's wiring.
            var categoriaService = new CategoriaService(provider.GetRequiredService<IMapper>(), muRepository, ideris);
            categoriaService.OnFinalizar += plataforma => { };

            // Act
            categoriaService.BuscarCategorias();

            // Assert: com a lista incompleta nada é tratado; a categoria 10 não vira subcategoria
            var filtro = new FiltroCategoriaDto { Codigo = 10, OidPlataforma = iderisRepository.ObterOidPlataforma() };
            Assert.NotNull(muRepository.ObterCategoriaPorCodigoIdIderis(filtro).Data);
            Assert.Null(muRepository.ObterSubCategoriaPorCodigoIdIderis(filtro).Data);
        }
    }
}
