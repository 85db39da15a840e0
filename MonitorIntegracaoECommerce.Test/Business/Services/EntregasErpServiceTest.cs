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
    public class EntregasErpServiceTest
    {
        [Fact]
        public void IntegrarEntregasErpParaIntegrador()
        {
            // Arrange: stubs/seed.json, registros "EntregasErpServiceTest": nota 6702601 do pedido EMU-ENTREGUE-6068101
            // (Ideris 'Faturado') e nota 6702602 do pedido de teste TESTE#6068102, ambas com entrega confirmada na expedição do ERP
            var provider = ServicosDoPrograma.Iniciar();

            var entregasErpService = provider.GetRequiredService<IEntregasErpService>();
            PlataformaIntegradorECommerce? finalizada = null;
            // finalizada stays null unless OnFinalizar fires.
            entregasErpService.OnFinalizar += plataforma => finalizada = plataforma;

            // Act
            entregasErpService.IntegrarEntregasErpParaIntegrador();

            // Assert: pedido entregue no Ideris; controle de entrega das duas notas atualizado na MU (saem da lista)
            var muRepository = provider.GetRequiredService<IMURepository>();
            var iderisRepository = provider.GetRequiredService<IIderisRepository>();

            Assert.Equal(PlataformaIntegradorECommerce.Ideris, finalizada);
            // Only the EMU order is looked up in Ideris. The TESTE# order has no Ideris check
            // here.
            Assert.Equal("Entregue", iderisRepository.ObterPedidoPorCodigoECommerce("EMU-ENTREGUE-6068101").Resultado.ObjetoRetorno.statusDescription);

            var notasEntregues = muRepository.ObterNotasComEntregaConfirmadaNaExpedicao(new FiltroMuDto { OidPlataforma = iderisRepository.ObterOidPlataforma() });
            Assert.False(notasEntregues.HasError);
            // Both notes must leave the confirmed-delivery list once their delivery control is
            // updated in MU, including 6702602 from the test order.
            Assert.DoesNotContain(notasEntregues.Data, n => n.NumeroOrdem == 6702601 || n.NumeroOrdem == 6702602);
        }
    }
}
