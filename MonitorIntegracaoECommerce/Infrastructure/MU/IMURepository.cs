/*
 * Declares a synchronous repository contract: generic verb helpers that take a payload or filter
 * of type T and return ResponseMuDto<R>, plus one typed method per operation over the DTOs in this
 * namespace. No method returns a Task. Most results are wrapped in ResponseMuDto, using
 * PageMessageDto for paged lists and IList, arrays or single objects otherwise. Every optional
 * Serilog.Core.Logger parameter defaults to null.
 */
using MonitorIntegracaoECommerce.Infrastructure.MU.DTO;
using System;
using System.Collections.Generic;

namespace MonitorIntegracaoECommerce.Infrastructure.MU
{
    public interface IMURepository
    {
        /// <summary>
        /// Iniciar and ObterTokenApi return nothing, so their failures can only surface through
        /// exceptions or through state inside the implementation.
        /// </summary>
        void Iniciar();

        void ObterTokenApi();

        /// <summary>
        /// In the generic helpers, R is the type inside ResponseMuDto and T is the body or filter
        /// type. R cannot be inferred from the arguments and C# has no partial inference, so
        /// callers must give both type arguments, e.g. PostComResponse&lt;PedidoRetornoDto,
        /// PedidoDto&gt;(url, pedido).
        /// </summary>
        ResponseMuDto<R> PostComResponse<R, T>(string url, T dto, Serilog.Core.Logger log = null);

        /// <summary>
        /// naoEnviarNulos exists only here and defaults to false. usarApiMu appears on every
        /// ...SemResponse helper and defaults to true. The ...ComResponse helpers take neither
        /// switch.
        /// </summary>
        ResponseMuDto<R> PostSemResponse<R, T>(string endPoint, T dto, bool naoEnviarNulos = false, bool usarApiMu = true, Serilog.Core.Logger log = null);

        ResponseMuDto<R> PatchSemResponse<R, T>(string endPoint, T dto, bool usarApiMu = true, Serilog.Core.Logger log = null);

        /// <summary>
        /// PostDynamic fixes the result type to string and infers T from its argument, so it is the
        /// only post helper that can be called without type arguments.
        /// </summary>
        ResponseMuDto<string> PostDynamic<T>(string url, T dto, Serilog.Core.Logger log = null);

        ResponseMuDto<R> GetComResponse<R, T>(string endPoint, T filtros, Serilog.Core.Logger log = null);

        ResponseMuDto<R> GetSemResponse<R, T>(string endPoint, T filtros, bool usarApiMu = true, Serilog.Core.Logger log = null);

        ResponseMuDto<R> DeleteComResponse<R, T>(string endPoint, T filtros, Serilog.Core.Logger log = null);

        /// <summary>
        /// DeleteSemResponse is the only verb helper with no payload or filter argument, so any
        /// identifier has to travel in endPoint.
        /// </summary>
        ResponseMuDto<R> DeleteSemResponse<R>(string endPoint, bool usarApiMu = true, Serilog.Core.Logger log = null);

        /// <summary>
        /// Paged reads such as this one return PageMessageDto and take a filter whose nullable
        /// fields, as in FiltroMuDto, can be left unset.
        /// </summary>
        ResponseMuDto<PageMessageDto<ProtocoloPendenteDto>> ObterProtocolosPendentesIntegracaoProduto(FiltroMuDto filtro);

        ResponseMuDto<string> AtualizarStatusMuLogIntegracaoSite(MuLogIntegracaoSiteDto dados);

        ResponseMuDto<string> GravarIdProdutoIntegradorApiMU(GravarIdProdutoIntegradorDto dados);

        ResponseMuDto<string> GravarMuLogIntegracaoSite(MuLogIntegracaoSiteDto dados);

        ResponseMuDto<string> GravarMuLogErroSite(MuLogErroSiteDto dados);

        ResponseMuDto<string> GravarDadosElmahErrorApiMU(ElmahErrorDto dados);

        ResponseMuDto<DadosAdicionaisProdutoECommerceDto> GravarCategoriaProdutoECommerceApiMU(DadosAdicionaisProdutoECommerceDto dto);

        ResponseMuDto<DadosAdicionaisProdutoECommerceDto> GravarSubCategoriaProdutoECommerceApiMU(DadosAdicionaisProdutoECommerceDto dto);

        ResponseMuDto<DadosAdicionaisProdutoECommerceDto> GravarMarcaProdutoECommerceApiMU(DadosAdicionaisProdutoECommerceDto dto);

        ResponseMuDto<DadosAdicionaisProdutoECommerceDto> GravarDepartamentoProdutoECommerceApiMU(DadosAdicionaisProdutoECommerceDto dto);

        /// <summary>
        /// Unlike the four fixed Gravar...ProdutoECommerceApiMU methods above, this one takes the
        /// endpoint as a parameter, so the same DTO can target an endpoint those methods do not
        /// name.
        /// </summary>
        ResponseMuDto<DadosAdicionaisProdutoECommerceDto> GravarDadosAdicionaisProdutoECommerceApiMU(DadosAdicionaisProdutoECommerceDto dto, string endPoint_dadoadicional);

        ResponseMuDto<PageMessageDto<ProdutoECommerceDto>> ObterProdutosErpParaSalvarNoEcommerce(FiltroMuDto filtros, Serilog.Core.Logger log = null);

        /// <summary>
        /// Unlike ObterProdutosErpParaSalvarNoEcommerce just above, this read takes no logger.
        /// </summary>
        ResponseMuDto<PageMessageDto<EstoqueECommerceDto>> ObterEstoqueErpParaSalvarNoEcommerce(FiltroMuDto filtros);

        ResponseMuDto<string> GravarEstoqueArmazemECommerce(EstoqueArmazemECommerceDto dados);

        ResponseMuDto<string> GravarMuLogEstoqueArmazem(MuLogEstoqueArmazemECommerceDto dados);

        ResponseMuDto<IList<PlataformaECommerceDto>> ObterConfiguracaoPlataformaEcommerce(FiltroConfiguracaoPlataformaDto filtros);

        ResponseMuDto<IList<ParametrizacoesECommerceDto>> ObterParametrizacaoEcommerce(FiltroParametrizacoesECommerceDto filtros);

        ResponseMuDto<IList<ParametroECommerceDto>> ObterParametroEcommerce(FiltroParametroECommerceDto filtros);

        /// <summary>
        /// Returns a single string inside ResponseMuDto, while ObterParametrizacaoEcommerce returns
        /// a list of NomeParametro/Valor pairs.
        /// </summary>
        ResponseMuDto<string> ObterParametro(FiltroParametroDto filtros);

        ResponseMuDto<IList<FilialDadosBasicosDto>> ObterListaDadosBasicosFiliais();

        ResponseMuDto<PageMessageDto<ControleIntegracaoPedidoECommerceDto>> ObterControleIntegracaoPedidoECommerce(FiltroControleIntegracaoPedidoECommerceDto filtros);

        ResponseMuDto<CidadeDto[]> ObterCidadesPorEstado(FiltroCidadeDto filtros);

        /// <summary>
        /// The only data read that returns a bare Dictionary with no ResponseMuDto wrapper, so it
        /// carries no status; it maps string keys to UfEstadoDto values.
        /// </summary>
        Dictionary<string, UfEstadoDto> ObterDicionarioUF();

        ResponseMuDto<PageMessageDto<MapeamentoTransportadoraDto>> ObterMapeamentoTransportadora(FiltroMapeamentoTransportadoraDto filtros);

        ResponseMuDto<PageMessageDto<MapeamentoTransportadoraDto>> ObterMapeamentoTransportadoraPorMercado(FiltroMapeamentoTransportadoraPorMercadoDto filtros);

        ResponseMuDto<IList<MapeamentoPlanoDePagamentoDto>> ObterMapeamentoPlanoDePagamento(FiltroMapeamentoPlanoDePagamentoDto filtros);

        ResponseMuDto<IList<MapeamentoFormaPagamentoTipoDocumentoDto>> ObterMapeamentoFormaPagamentoTipoDocumento(FiltroMapeamentoFormaPagamentoTipoDocumentoDto filtros);

        ResponseMuDto<SkuProdutoECommerceDto> ObterProdutoErp(FiltroProdutoMuDto filtros);

        ResponseMuDto<bool> GravarControleIntegracaoPedidoECommerce(ControleIntegracaoPedidoECommerceDto dados, Serilog.Core.Logger log = null);

        ResponseMuDto<bool> GravarMuLogPedidoSite(MuLogIntegracaoPedidoDto dados);

        ResponseMuDto<MetodoMapeamentoDocumentoDto> ObterMetodoMapeamentoDocumentoECommerce(FiltroMetodoMapeamentoDocumentoDto filtro);

        ResponseMuDto<PlanoDePagamentoDto[]> ObterPlanosPagamento(FiltroPlanoDePagamentoDto filtros);

        /// <summary>
        /// Sends a whole PedidoDto and returns a PedidoRetornoDto, whose DomainData is typed
        /// object.
        /// </summary>
        ResponseMuDto<PedidoRetornoDto> GravarPedidoApiMU(PedidoDto pedido);

        ResponseMuDto<BuscaPedidoPorReferenciaRetornoDto> ObterDadosPedidoPorReferencia(FiltroBuscaPorReferenciaDto filtros);

        ResponseMuDto<bool> AtualizarControleIntegracaoPedidoECommerce(DTO.Log.AtualizarControleIntegracaoPedidoDto dados);

        ResponseMuDto<IList<DTO.Geral.PedidosNaoEncerradosDto>> ObterPedidosNaoEncerrados(FiltroMuDto filtro);

        ResponseMuDto<DateTime> ObterDataHoraBancoDeDados();

        ResponseMuDto<IList<DTO.Geral.NotasPedidoECommerceDto>> ObterNotasVendaPedidoECommerce(FiltroControleIntegracaoPedidoECommerceDto filtro);

        ResponseMuDto<IList<NotaEntreguePedidosDto>> ObterNotasComEntregaConfirmadaNaExpedicao(FiltroMuDto filtro);

        ResponseMuDto<IList<PedidoECommerceFaturadoNaoEntregueDto>> ObterPedidosFaturadosNaoEntreguesERP(FiltroMuDto filtro);

        ResponseMuDto<IList<NotasNaoEntreguesPedidoECommerceDto>> ObterNotasNaoEntreguesPedidoECommerceERP(FiltroNotasNaoEntreguesPedidoDto filtro, Serilog.Core.Logger log = null);

        ResponseMuDto<bool> AtualizarControleEntregaNotaFiscalPedidoECommerce(DTO.Geral.ControleIntegracaoNotaFiscalPedidoDto dados);

        ResponseMuDto<bool> RegistrarEntregaPedidoECommerce(RegistrarEntregaDto dados, Serilog.Core.Logger log = null);

        ResponseMuDto<bool> GerarControleIntegracaoNotaFiscalPedidoECommerce(DTO.Geral.ControleIntegracaoNotaFiscalPedidoDto dados);

        /// <summary>
        /// ObterInconsistenciasPedidoERP takes only an order Numero, while
        /// LiberarPendenciasPedidoERP also takes Senha and a list of InconsistenciasDto.
        /// </summary>
        ResponseMuDto<ObterInconsistenciasPedidoDto> ObterInconsistenciasPedidoERP(ValidarPendenciasDto dados);

        ResponseMuDto<RetornoLiberarPendenciasDto> LiberarPendenciasPedidoERP(LiberarPendenciasDto dados);

        /// <summary>
        /// The calls from here take idProdutoECommerce as a separate int beside the input DTO;
        /// ExcluirVariacao takes two ints and no body.
        /// </summary>
        ResponseMuDto<PageMessageDto<ProdutoECommerceOutputDto>> ObterProdutosECommerceApiEnterpriseMU(ListarProdutosECommerceInputDto filtros, Serilog.Core.Logger log = null);

        ResponseMuDto<ProdutoECommerceOutputDto> ConverterEmProdutoECommerceComVariacao(int idProdutoECommerce, ConverterEmProdutoECommerceComVariacaoInputDto dados, Serilog.Core.Logger log = null);

        ResponseMuDto<SkuProdutoECommerceOutputDto> AdicionarVariacao(int idProdutoECommerce, CadastrarAtualizarVariacaoInputDto dados, Serilog.Core.Logger log = null);

        ResponseMuDto<GenericDeleteOutputDto> ExcluirVariacao(int idProdutoECommerce, int idVariacao, Serilog.Core.Logger log = null);

        ResponseMuDto<ProdutoECommerceOutputDto> AtualizarProdutoECommerce(int idProdutoECommerce, CadastrarAtualizarProdutoECommerceInputDto dados, Serilog.Core.Logger log = null);

        ResponseMuDto<ProdutoECommerceOutputDto> AlterarReferenciaPrincipal(int idProdutoECommerce, AlterarReferenciaPrincipalInputDto dados, Serilog.Core.Logger log = null);

        /// <summary>
        /// Takes a Serilog.ILogger with no default, unlike the optional Serilog.Core.Logger used
        /// elsewhere, so every caller must supply an argument here.
        /// </summary>
        ResponseMuDto<VersaoMuApiDto> ObterVersaoApi(Serilog.ILogger log);

        /// <summary>
        /// The category and subcategory lookups and deletes all take FiltroCategoriaDto, and the
        /// deletes report their outcome as ResponseMuDto&lt;bool&gt;.
        /// </summary>
        ResponseMuDto<CategoriaECommerceDto> ObterCategoriaPorCodigoIdIderis(FiltroCategoriaDto filtro);

        ResponseMuDto<bool> DeletarCategoriaPorCodigoIdIderis(FiltroCategoriaDto filtro);

        ResponseMuDto<DadosAdicionaisProdutoECommerceDto> ObterSubCategoriaPorCodigoIdIderis(FiltroCategoriaDto filtro);

        ResponseMuDto<bool> DeletarSubCategoriaPorCodigoIdIderis(FiltroCategoriaDto filtro);

        /// <summary>
        /// Takes idFilaIntegracaoEcommerce as a plain int plus an optional logger.
        /// </summary>
        ResponseMuDto<bool> DeletarFilaIntegracaoEcommerce(int idFilaIntegracaoEcommerce, Serilog.Core.Logger log = null);
    }
}
