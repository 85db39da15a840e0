/*
 * Runs the order-status job and checks each seeded order: the status Ideris ends with, and the MU
 * control record. An invoiced order also gets its invoice key in Ideris. Every handled order must
 * have a closing date and be gone from MU's not-closed list. The second test calls the Ideris HTTP
 * client directly at an address where nothing answers, to show that an unreachable API gives an
 * error status.
 */
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using MonitorIntegracaoECommerce.Business.Interfaces;
using MonitorIntegracaoECommerce.Enums;
using MonitorIntegracaoECommerce.Infrastructure.Ideris;
using MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO;
using MonitorIntegracaoECommerce.Infrastructure.MU;
using MonitorIntegracaoECommerce.Infrastructure.MU.DTO;
using Xunit;

namespace MonitorIntegracaoECommerce.Test.Business.Services
{
    [Collection(JobsContraOStub.Nome)]
    public class SituacaoPedidoServiceTest
    {
        [Fact]
        public void IntegrarSituacaoPedidos()
        {
            // Arrange: cenário SPD do stubs/seed.json (6066427 faturado com a nota 6699806, 6066428 cancelado)
            var provider = ServicosDoPrograma.Iniciar();

            var situacaoPedidoService = provider.GetRequiredService<ISituacaoPedidoService>();
            PlataformaIntegradorECommerce? finalizada = null;
            situacaoPedidoService.OnFinalizar += plataforma => finalizada = plataforma;

            // Act
            situacaoPedidoService.IntegrarSituacaoPedidos();

            // Assert
            var muRepository = provider.GetRequiredService<IMURepository>();
            var iderisRepository = provider.GetRequiredService<IIderisRepository>();
            var oidPlataforma = iderisRepository.ObterOidPlataforma();
            // Single demands exactly one control record per integration code, so duplicates fail
            // just as a missing record does.
            ControleIntegracaoPedidoECommerceDto Controle(string numeroPedidoIntegrador) =>
                muRepository.ObterControleIntegracaoPedidoECommerce(new FiltroControleIntegracaoPedidoECommerceDto
                {
                    OidPlataforma = oidPlataforma,
                    NumeroPedidoIntegrador = numeroPedidoIntegrador
                }).Data.Entities.Single();

            Assert.Equal(PlataformaIntegradorECommerce.Ideris, finalizada);

            // Faturado: status e nota fiscal no Ideris, controle encerrado na MU
            var faturado = iderisRepository.ObterPedidoPorCodigoECommerce("SPD-FATURADO-6066427").Resultado.ObjetoRetorno;
            Assert.Equal("Faturado", faturado.statusDescription);
            // The invoice is fetched by the order's Ideris id, taken from the order read above,
            // not by the integration code.
            Assert.Equal("31201219525302001850550020000189201776216224",
                iderisRepository.ObterNotaFiscalPorIdPedido(faturado.Id.ToString()).Resultado.ObjetoRetorno.ChaveNota);
            // MU keeps the status in upper case while Ideris shows it capitalized, so each side is
            // checked with its own spelling.
            Assert.Equal("FATURADO", Controle("SPD-FATURADO-6066427").StatusPedidoIntegrador);
            Assert.NotNull(Controle("SPD-FATURADO-6066427").DataEncerramento);

            // Cancelado: status no Ideris, controle encerrado na MU
            Assert.Equal("Cancelado", iderisRepository.ObterPedidoPorCodigoECommerce("SPD-CANCELADO-6066428").Resultado.ObjetoRetorno.statusDescription);
            Assert.Equal("CANCELADO", Controle("SPD-CANCELADO-6066428").StatusPedidoIntegrador);
            Assert.NotNull(Controle("SPD-CANCELADO-6066428").DataEncerramento);

            // Cancelado que já está 'Cancelado' no Ideris: o controle também é encerrado
            Assert.NotNull(Controle("SPD-CANCELADO-JA-6066429").DataEncerramento);

            var naoEncerrados = muRepository.ObterPedidosNaoEncerrados(new FiltroMuDto { OidPlataforma = oidPlataforma });
            Assert.False(naoEncerrados.HasError);
            // The not-closed list is matched on ERP order numbers, here the same digits that end
            // the three integration codes.
            Assert.DoesNotContain(naoEncerrados.Data, p => p.NumeroPedido == 6066427 || p.NumeroPedido == 6066428 || p.NumeroPedido == 6066429);
        }

        [Fact]
        public void ConsultarNotaComApiIderisForaDoAr()
        {
            // Só o 404 quer dizer "nota ainda não enviada"; a API Ideris inacessível é erro (nada escuta na porta 1)
            var retornoNota = new IderisHttpClient().GetAsync<NotaFiscalIderisDto>("http://127.0.0.1:1/order/9003/invoice", null, null, true).Result;

            // An error status, not an empty success, is what lets callers tell an outage apart
            // from an invoice that Ideris doesn't have.
            Assert.Equal(StatusOperacao.ERRO, retornoNota.Status);
        }
    }
}
