/*
 * Checks the job that sends ERP products to Ideris. The first test uses the program's wiring and
 * checks, for each new SKU, that Ideris has the product and an ad model, and that MU links the ERP
 * product to the Ideris id and title. In that test a refused SKU is looked up successfully with no
 * result. The second test wraps the Ideris repository so that every SKU lookup fails, and it
 * records writes, to show that a failed lookup is never treated as an unknown SKU.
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
    public class ProdutoServiceTest
    {
        [Fact]
        public void BuscarProdutosErpParaECommerce()
        {
            // Arrange
            var serviceProvider = ServicosDoPrograma.Iniciar();

            var produtoService = serviceProvider.GetRequiredService<IProdutoService>();
            var iderisRepository = serviceProvider.GetRequiredService<IIderisRepository>();
            var muRepository = serviceProvider.GetRequiredService<IMURepository>();

            bool? sucesso = null;
            // This service's OnFinalizar passes a success flag; the tests keep only that flag,
            // which stays null if the event never fires.
            produtoService.OnFinalizar += (plataforma, sucessoExecucao, data) => sucesso = sucessoExecucao;

            // Act
            produtoService.BuscarProdutosErpParaECommerce();

            // Assert
            Assert.False(sucesso);

            // The run as a whole reports failure, yet both SKUs here must still be created in
            // Ideris and linked in MU.
            foreach (var sku in new[] { "PRD-NOVO-001", "987456" })
            {
                var produtoIderis = iderisRepository.ObterProdutoIntegradorPorSku(sku);
                Assert.Equal(StatusOperacao.SUCESSO, produtoIderis.Status);
                Assert.NotEmpty(iderisRepository.ObterModeloAnuncioPorSku(sku).Resultado.ObjetoRetorno);

                var produtoMu = muRepository.ObterProdutoErp(new FiltroProdutoMuDto { OidPlataforma = iderisRepository.ObterOidPlataforma(), CodigoProdutoIntegrador = sku });
                Assert.False(produtoMu.HasError);
                Assert.Equal(produtoIderis.Resultado.ObjetoRetorno.Id, produtoMu.Data.IdProdutoIntegrador);
                Assert.Equal(produtoMu.Data.Nome, produtoIderis.Resultado.ObjetoRetorno.Title);
            }

            Assert.Equal(99, iderisRepository.ObterProdutoIntegradorPorSku("987456").Resultado.ObjetoRetorno.Id);
            Assert.Equal(StatusOperacao.SUCESSO, iderisRepository.ObterProdutoIntegradorPorSku("PRD RECUSADO 003").Status);
            // A successful lookup with a null result is how an unregistered SKU shows up, and that
            // is the case the second test keeps apart from a failed lookup.
            Assert.Null(iderisRepository.ObterProdutoIntegradorPorSku("PRD RECUSADO 003").Resultado);
        }

        [Fact]
        public void BuscarProdutosComErroNaConsultaDeSku()
        {
            // Arrange: a consulta de SKU no Ideris falha; isso não é "SKU não cadastrado"
            var provider = ServicosDoPrograma.Iniciar();
            var cadastrados = new List<string>();

            var ideris = IderisRepositoryInterceptado.Criar(provider.GetRequiredService<IIderisRepository>(), (metodo, argumentos) =>
            {
                // Records the SKU and then returns null, so the real write still runs; the list
                // only captures that a write was attempted.
                if (metodo == nameof(IIderisRepository.GravarProdutoECommerce))
                    cadastrados.Add(((ProdutoReturnDto)argumentos[0]).Sku);

                return metodo == nameof(IIderisRepository.ObterProdutoIntegradorPorSku)
                    ? new ResultadoOperacao<ResultadoOperacaoIderis<ProdutoIderisSimplesDto>> { Status = StatusOperacao.ERRO, Erro = new ErroOperacao { Mensagem = "Serviço indisponível." } }
                    : null;
            });

            // Built by hand because the provider would inject the unwrapped repository.
            var produtoService = new ProdutoService(provider.GetRequiredService<IMapper>(), provider.GetRequiredService<IMURepository>(), ideris);
            bool? sucesso = null;
            produtoService.OnFinalizar += (plataforma, sucessoExecucao, data) => sucesso = sucessoExecucao;

            // Act
            produtoService.BuscarProdutosErpParaECommerce();

            // Assert: nenhum SKU é cadastrado de novo no Ideris
            Assert.False(sucesso);
            Assert.Empty(cadastrados);
        }
    }
}
