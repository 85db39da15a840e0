/*
 * Repository contract for the integrator platform's API, extending the token handling of
 * IRepositoryBase. The calls are synchronous, and most return results wrapped in ResultadoOperacao
 * around ResultadoOperacaoIderis; two product reads use IderisResponseReturnDto instead. It also
 * exposes plain getters for test-import settings, passwords and behaviour switches, and gives the
 * platform identity as an int, a name and a PlataformaIntegradorECommerce value.
 */
using Flurl.Http;
using MonitorIntegracaoECommerce.Business.Interfaces;
using MonitorIntegracaoECommerce.Enums;
using MonitorIntegracaoECommerce.Helpers;
using MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO;
using MonitorIntegracaoECommerce.Infrastructure.MU;
using MonitorIntegracaoECommerce.Infrastructure.MU.DTO;
using Newtonsoft.Json;
using Serilog.Core;
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;

namespace MonitorIntegracaoECommerce.Infrastructure.Ideris
{
    public interface IIderisRepository : IRepositoryBase
    {
        int ObterOidPlataforma();

        string ObterNomePlataformaIntegracao();

        PlataformaIntegradorECommerce ObterPlataformaIntegracao();
        
        ResultadoOperacao<ResultadoOperacaoIderis<bool>> AtualizarEstoqueECommerce(EstoqueIderisAtualizacaoDto input, Logger log = null);

        /// <summary>
        /// The status list defaults to page 1 and is paged by page number, while the department,
        /// category and brand lists below default to offset 0 and are paged by offset.
        /// </summary>
        ResultadoOperacao<ResultadoOperacaoIderis<List<StatusPedidoIderisDto>>> ObterListaStatusECommerce(int numeroPagina = 1, Logger log = null);

        ResultadoOperacao<ResultadoOperacaoIderis<List<DepartamentoIderisDto>>> ObterListaDepartamentos(int offset = 0, Logger log = null);

        ResultadoOperacao<ResultadoOperacaoIderis<List<CategoriaIderisDto>>> ObterListaCategorias(int offset = 0, Logger log = null);

        ResultadoOperacao<ResultadoOperacaoIderis<List<MarcaIderisDto>>> ObterListaMarcas(int offset = 0, Logger log = null);

        /// <summary>
        /// ObterDataMaximaImportarPedido returns the same nullable DateTime type, so its result can
        /// be passed straight in as dataMaxima.
        /// </summary>
        ResultadoOperacao<ResultadoOperacaoIderis<List<PedidoIderisDto>>> ObterPedidosECommerce(StatusPedidoIderisDto statusPedidoIderis,
                                                                                                DateTime? dataMaxima = null,
                                                                                                int offset = 0,
                                                                                                Logger log = null);

        /// <summary>
        /// Single-order reads: by integer id here and by code text below; both return a detailed
        /// order.
        /// </summary>
        ResultadoOperacao<ResultadoOperacaoIderis<PedidoDetalhadoIderisDto>> ObterUnicoPedidoECommerce(int pedidoId, Logger log = null);

        ResultadoOperacao<ResultadoOperacaoIderis<PedidoDetalhadoIderisDto>> ObterPedidoPorCodigoECommerce(string codigo, Logger log = null);

        /// <summary>
        /// Looks up the orders of one shopping cart and marketplace, filtered by a status and paged
        /// by offset.
        /// </summary>
        ResultadoOperacao<ResultadoOperacaoIderis<List<PedidoIderisDto>>> ObterPedidosCarrinhoDeCompra(string codigoCarrinhoCompra, string marketplace, StatusPedidoIderisDto statusPedido, int offset = 0, Logger log = null);

        /// <summary>
        /// SKU lookups: this one returns a simple product, and the next returns a list of ad
        /// models, the type AtualizarModeloAnuncioECommerce takes as listModelIderis.
        /// </summary>
        ResultadoOperacao<ResultadoOperacaoIderis<ProdutoIderisSimplesDto>> ObterProdutoIntegradorPorSku(string sku, Logger log = null);

        ResultadoOperacao<ResultadoOperacaoIderis<List<ProdutoIderisDto>>> ObterModeloAnuncioPorSku(string sku, Logger log = null);

        ResultadoOperacao<ResultadoOperacaoIderis<AtualizarStatusPedidoIderisReturnDto>> AtualizarStatusPedidoECommerce(AtualizarStatusPedidoIderisDto dados, Logger log = null);

        ResultadoOperacao<ResultadoOperacaoIderis<NotaFiscalIderisDto>> ObterNotaFiscalPorIdPedido(string IdPedido, Logger log = null);

        /// <summary>
        /// The order id is a string when reading an invoice and an int when writing one.
        /// </summary>
        ResultadoOperacao<ResultadoOperacaoIderis<NotaFiscalIderisSimplificadoDto>> GravarNotaFiscalECommerce(int IdPedido, NotaFiscalIderisDto dados, Logger log = null);

        /// <summary>
        /// Product create and update return an int result. The update also takes the existing
        /// product as a ProdutoIderisSimplesDto, the type that ObterProdutoIntegradorPorSku
        /// returns.
        /// </summary>
        ResultadoOperacao<ResultadoOperacaoIderis<int>> GravarProdutoECommerce(ProdutoReturnDto produto, Logger log = null);

        ResultadoOperacao<ResultadoOperacaoIderis<int>> AtualizarProdutoECommerce(ProdutoReturnDto produto, ProdutoIderisSimplesDto produtoIderis, Logger log = null);

        ResultadoOperacao<ResultadoOperacaoIderis<string>> GravarModeloAnuncioECommerce(ProdutoReturnDto produto, Logger log = null);

        ResultadoOperacao<ResultadoOperacaoIderis<string>> AtualizarModeloAnuncioECommerce(ProdutoReturnDto produto, List<ProdutoIderisDto> listModelIderis, Logger log = null);

        string ObterTesteImportacaoPedido();

        string ObterMarketPlaceTesteImportacaoPedido();

        string ObterSenhaLiberacaoPendenciaComercial();

        string ObterSenhaVendedor();

        string ObterStatusPagamentoAutorizadoIntegrador();

        bool ObterAtualizarStatus();

        bool ObterGerarNumeracaoRandomicaPedidoTeste();

        bool ObterTratarPausaLimiteRequisicoesApi();

        IderisResponseReturnDto<ProdutoReturnDto> ObterProdutoIntegradorPorId(int idProduto, Logger log = null);

        /// <summary>
        /// Paged by page number and returned in the IderisResponseReturnDto wrapper rather than the
        /// two-layer result.
        /// </summary>
        IderisResponseReturnDto<ProdutoIderisSimplesDto> ObterListaProdutosIdSkuIderis(int numeroPagina);

        /// <summary>
        /// Takes the current date and time and may return null.
        /// </summary>
        DateTime? ObterDataMaximaImportarPedido(DateTime dataHoraAtual);

    }
}
