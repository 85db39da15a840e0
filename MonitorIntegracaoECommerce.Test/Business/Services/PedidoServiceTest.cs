/*
 * Runs the order import job once over the seeded orders and checks three cases through MU's
 * integration control and the order status in Ideris: an importable order, an order with an
 * unknown product, and a two-order cart. For the imported order, it deserializes the JSON that MU
 * stored for the ERP order to check how customer, product, payment and carrier were mapped.
 */
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using MonitorIntegracaoECommerce.Business.Interfaces;
using MonitorIntegracaoECommerce.Enums;
using MonitorIntegracaoECommerce.Infrastructure.Ideris;
using MonitorIntegracaoECommerce.Infrastructure.MU;
using MonitorIntegracaoECommerce.Infrastructure.MU.DTO;
using Newtonsoft.Json;
using Xunit;

namespace MonitorIntegracaoECommerce.Test.Business.Services
{
    public class PedidoServiceTest
    {
        [Fact]
        public void IntegrarPedidos()
        {
            // Arrange: cenário PED do stubs/seed.json
            var provider = ServicosDoPrograma.Iniciar();

            var pedidoService = provider.GetRequiredService<IPedidoService>();
            PlataformaIntegradorECommerce? finalizada = null;
            pedidoService.OnFinalizar += plataforma => finalizada = plataforma;

            // Act
            pedidoService.IntegrarPedidos();

            // Assert
            var muRepository = provider.GetRequiredService<IMURepository>();
            var iderisRepository = provider.GetRequiredService<IIderisRepository>();

            Assert.Equal(PlataformaIntegradorECommerce.Ideris, finalizada);

            // Single requires exactly one control record for the order, so a duplicate import
            // fails here just as a missing one does.
            var controle = muRepository.ObterControleIntegracaoPedidoECommerce(new FiltroControleIntegracaoPedidoECommerceDto
            {
                OidPlataforma = 39598,
                NumeroPedidoIntegrador = "PED-IMPORTAR-001"
            }).Data.Entities.Single();
            Assert.True(controle.NumeroPedidoErp > 0);
            Assert.Equal(2253839, controle.FormasDePagamento.Single().OidTipoDocumentoOuAdmCartao);

            // JsonCriacaoPedido holds the ERP order as JSON; deserializing it lets the test check
            // the mapped fields directly.
            var pedidoErp = JsonConvert.DeserializeObject<PedidoDto>(controle.JsonCriacaoPedido);
            Assert.Equal("49184", pedidoErp.Produtos.Single().Codigo);
            Assert.Equal("MARIA TESTE SILVA", pedidoErp.Cliente.Nome);
            Assert.Equal("3151800", pedidoErp.Cliente.CodigoCidade);
            Assert.Equal(5001, pedidoErp.codigoFormaPagamento);
            Assert.Equal("129", pedidoErp.Transportadora.CodigoTransportadora);
            // An empty inconsistency list for the new ERP order number means the created order has
            // nothing pending in MU.
            Assert.Empty(muRepository.ObterInconsistenciasPedidoERP(new ValidarPendenciasDto { Numero = controle.NumeroPedidoErp }).Data.DomainData.Inconsistencias);
            Assert.Equal("Importado", iderisRepository.ObterPedidoPorCodigoECommerce("PED-IMPORTAR-001").Resultado.ObjetoRetorno.statusDescription);

            // No control record and an unchanged 'Pago' status mean the order with an unknown
            // product was skipped on both sides.
            Assert.False(muRepository.ObterControleIntegracaoPedidoECommerce(new FiltroControleIntegracaoPedidoECommerceDto
            {
                OidPlataforma = 39598,
                NumeroPedidoIntegrador = "PED-PRODUTO-DESCONHECIDO-002"
            }).Data.HasEntities);
            Assert.Equal("Pago", iderisRepository.ObterPedidoPorCodigoECommerce("PED-PRODUTO-DESCONHECIDO-002").Resultado.ObjetoRetorno.statusDescription);

            // Carrinho CARRINHO-003: um só pedido ERP; o Ideris recusa o status do 9021 e o 9022 tem controle mesmo assim
            var pedidosErpCarrinho = new[] { "PED-CARRINHO-003A", "PED-CARRINHO-003B" }.Select(codigo => muRepository.ObterControleIntegracaoPedidoECommerce(new FiltroControleIntegracaoPedidoECommerceDto
            {
                OidPlataforma = 39598,
                NumeroPedidoIntegrador = codigo
            }).Data.Entities.Single().NumeroPedidoErp).ToList();
            // Both cart orders must map to the same ERP order number, which proves the cart became
            // a single ERP order.
            Assert.Equal(pedidosErpCarrinho[0], pedidosErpCarrinho[1]);
            Assert.Equal("Pago", iderisRepository.ObterPedidoPorCodigoECommerce("PED-CARRINHO-003A").Resultado.ObjetoRetorno.statusDescription);
            Assert.Equal("Importado", iderisRepository.ObterPedidoPorCodigoECommerce("PED-CARRINHO-003B").Resultado.ObjetoRetorno.statusDescription);
        }
    }
}
