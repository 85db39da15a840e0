/*
 * Runs the ERP-to-Ideris stock sync and checks its effects on both sides. The SKU that Ideris
 * accepts ends with the expected stock in Ideris and leaves MU's pending list, while the refused
 * one stays pending. The pending list is read with the ESTOQUE object type, the platform oid and
 * the last-update flag set.
 */
using System.Linq;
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
    public class EstoqueServiceTest
    {
        [Fact]
        public void SincronizaEstoqueErpParaECommerce()
        {
            // Arrange: cenário EST do stubs/seed.json (31003, SKU que o Ideris recusa, vem antes de 49184)
            var provider = ServicosDoPrograma.Iniciar();

            var estoqueService = provider.GetRequiredService<IEstoqueService>();
            PlataformaIntegradorECommerce? finalizada = null;
            estoqueService.OnFinalizar += plataforma => finalizada = plataforma;

            // Act
            estoqueService.SincronizaEstoqueErpParaECommerce();

            // Assert
            var muRepository = provider.GetRequiredService<IMURepository>();
            var iderisRepository = provider.GetRequiredService<IIderisRepository>();

            Assert.Equal(PlataformaIntegradorECommerce.Ideris, finalizada);

            // 49184: disponível 40 - reservado 5 no Ideris, e o envio gravado na MU (deixa de estar pendente)
            Assert.Equal(35, iderisRepository.ObterProdutoIntegradorPorSku("49184").Resultado.ObjetoRetorno.Stocks.First().currentStock);

            var pendentes = muRepository.ObterEstoqueErpParaSalvarNoEcommerce(new FiltroMuDto
            {
                OidPlataforma = iderisRepository.ObterOidPlataforma(),
                ObjetoIntegracao = ObjetoIntegracaoECommerce.ESTOQUE.ToString(),
                ConsiderarDataUltimaAtualizacaoEstoque = true
            });
            Assert.False(pendentes.HasError);
            // Entities may be null when nothing is pending; falling back to an empty sequence
            // keeps the membership checks below from throwing.
            var codigosPendentes = (pendentes.Data.Entities ?? Enumerable.Empty<EstoqueECommerceDto>()).Select(e => e.CodigoProdutoErp).ToList();
            Assert.DoesNotContain("49184", codigosPendentes);

            // 31003: recusado pelo Ideris, continua pendente na MU
            Assert.Null(iderisRepository.ObterProdutoIntegradorPorSku("PRD RECUSADO 003").Resultado);
            // 31003 is processed before 49184, so finding 49184 updated shows that a refused SKU
            // doesn't stop the loop.
            Assert.Contains("31003", codigosPendentes);
        }
    }
}
