/*
 * Runs the job that carries deliveries confirmed on Ideris back to MU, then checks both seeded
 * orders. The order Ideris reports as delivered must leave MU's invoiced-not-delivered list with
 * no undelivered notes. The order still invoiced keeps its single open note, and the OnFinalizar
 * handler records which platform the run reported.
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
    public class EntregasIntegradorServiceTest
    {
        [Fact]
        public void IntegrarEntregasIntegradorParaErp()
        {
            // Arrange: stubs/seed.json, registros "EntregasIntegradorServiceTest": pedidos faturados com nota não entregue,
            // 6066601 (nota 6699901) 'Entregue' no Ideris e 6066602 (nota 6699902) ainda 'Faturado' no Ideris
            var provider = ServicosDoPrograma.Iniciar();

            var entregasIntegradorService = provider.GetRequiredService<IEntregasIntegradorService>();
            PlataformaIntegradorECommerce? finalizada = null;
            entregasIntegradorService.OnFinalizar += plataforma => finalizada = plataforma;

            // Act
            entregasIntegradorService.IntegrarEntregasIntegradorParaErp();

            // Assert
            var muRepository = provider.GetRequiredService<IMURepository>();
            var oidPlataforma = provider.GetRequiredService<IIderisRepository>().ObterOidPlataforma();
            // Counts the undelivered notes MU holds for one ERP order number; 0 after the run
            // means the delivery of the order's only note was recorded.
            int NotasNaoEntregues(int numeroPedidoErp) =>
                muRepository.ObterNotasNaoEntreguesPedidoECommerceERP(new FiltroNotasNaoEntreguesPedidoDto { OidPlataforma = oidPlataforma, NumPedErp = numeroPedidoErp }).Data.Count;

            Assert.Equal(PlataformaIntegradorECommerce.Ideris, finalizada);

            var faturadosNaoEntregues = muRepository.ObterPedidosFaturadosNaoEntreguesERP(new FiltroMuDto { OidPlataforma = oidPlataforma });
            Assert.False(faturadosNaoEntregues.HasError);
            // Only the ERP order numbers are kept, so the checks below can test membership with
            // plain integers.
            var pedidos = faturadosNaoEntregues.Data.Select(p => p.NumeroPedidoErp).ToList();

            // Entregue no Ideris: entrega da nota registrada na MU
            Assert.DoesNotContain(6066601, pedidos);
            Assert.Equal(0, NotasNaoEntregues(6066601));

            // Ainda não entregue no Ideris: nada muda
            Assert.Contains(6066602, pedidos);
            // A count of 1 shows the job left this order untouched rather than closing notes
            // without a delivery reported by Ideris.
            Assert.Equal(1, NotasNaoEntregues(6066602));
        }
    }
}
