/*
 * Registers the AutoMapper mappings that turn marketplace order and payment data from the Ideris
 * DTOs into the local order, product, integration-control and payment records, and that turn local
 * product, stock and exception data into outgoing or log records. Two app settings are read when
 * the profile is built and then steer the order phone and product image rules. The maps only take
 * effect once the profile is added to a mapper configuration; the code that calls Map is
 * elsewhere.
 */
using AutoMapper;
using MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO;
using MonitorIntegracaoECommerce.Infrastructure.MU.DTO;
using System;
using System.Collections.Generic;
using System.Configuration;

namespace MonitorIntegracaoECommerce.Configuration
{
    /// <summary>
    /// Field initializers run before the constructor body, so both settings are already read when
    /// the maps below capture them.
    /// </summary>
    public class MappingProfile : Profile
    {
        /// <summary>
        /// Null when the key is absent from AppSettings; CaminhoImagemProduto then falls back to
        /// the fixed image link.
        /// </summary>
        private readonly string _linkImagemPadrao = ConfigurationManager.AppSettings["linkImagemPadraoProduto"];
        /// <summary>
        /// Only the exact value "S" switches the recipient phone on; "s", "Sim" or a missing key
        /// all leave it off.
        /// </summary>
        private readonly bool _usarTelefoneDestinatarioPedido =
            !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["UtilizarTelefoneDestinatarioPedido"]) &&
            ConfigurationManager.AppSettings["UtilizarTelefoneDestinatarioPedido"] == "S";

        /// <summary>
        /// Passed as the ForPath option for Cliente.Telefone. When the setting is on and the
        /// recipient phone is non-empty, that phone is used as is; otherwise the buyer's area code
        /// and number are joined. Example: setting on, addressReceiverPhone "" and phoneAreaCode
        /// "11" with phoneNumber "5550000" gives "115550000".
        /// </summary>
        private void UtilizarTelefoneDestinatario(IPathConfigurationExpression<PedidoDetalhadoIderisDto, PedidoDto, string> map)
        {
            map.MapFrom(origem => _usarTelefoneDestinatarioPedido && !String.IsNullOrEmpty(origem.addressReceiverPhone) ? origem.addressReceiverPhone :
                                                                    origem.phoneAreaCode + origem.phoneNumber);
        }

        /// <summary>
        /// Fallback image used whenever the configured image setting is null or empty.
        /// </summary>
        private readonly string _linkImagemPadraoFixo = "https://www.loja.example/wp-content/uploads/2017/01/logo_loja_720px.png";

        /// <summary>
        /// Every mapped product gets a one-item list holding the same image link, whatever the
        /// source product contains.
        /// </summary>
        private void CaminhoImagemProduto(IMemberConfigurationExpression<ProdutoECommerceDto, ProdutoReturnDto, List<string>> opt)
        {
            opt.MapFrom(src => new List<string> {
                string.IsNullOrEmpty(_linkImagemPadrao) ? _linkImagemPadraoFixo : _linkImagemPadrao
            });
        }

        /// <summary>
        /// Members not named in a ForMember or ForPath still map by AutoMapper's same-name
        /// convention.
        /// </summary>
        public MappingProfile()
        {
            // Summary order to local order. The status is trimmed and upper-cased, so " Aprovado "
            // becomes "APROVADO".
            CreateMap<PedidoIderisDto, PedidoDto>()
                .ForMember(destino => destino.NumeroPedidoIntegrador, map => map.MapFrom(origem => origem.code))
                .ForMember(destino => destino.DataPedidoIntegrador, map => map.MapFrom(origem => origem.created))
                .ForMember(destino => destino.IdPedidoIntegrador, map => map.MapFrom(origem => origem.Id))
                .ForMember(destino => destino.StatusPedidoIntegrador, map => map.MapFrom(origem => origem.statusDescription.Trim().ToUpper()));

            // Detailed order to local order. ForPath writes into members of the nested Cliente,
            // and the buyer name is first and last name joined by one space. Installments come
            // from the first payment only: "3" gives 3, while blank, null or "0" (after trimming)
            // gives 1, and non-numeric text makes Convert.ToInt32 throw. The order code is written
            // to IdPedidoOrigem, NumeroPedidoIntegrador and Observacao. The integrator id, number,
            // date and status are filled the same way as the summary map, so both sources give
            // matching values.
            CreateMap<PedidoDetalhadoIderisDto, PedidoDto>()
                .ForMember(destino => destino.DataCriacao, map => map.MapFrom(origem => origem.created))
                .ForPath(destino => destino.EmailPedido, map => map.MapFrom(origem => origem.customerEmail))
                .ForPath(destino => destino.Cliente.Nome, map => map.MapFrom(origem => origem.customerFirstName + " " + origem.customerLastName))
                .ForPath(destino => destino.Cliente.CpfCnpj, map => map.MapFrom(origem => origem.documentValue))
                .ForPath(destino => destino.Cliente.Telefone, map => UtilizarTelefoneDestinatario(map))
                .ForPath(destino => destino.Cliente.Cep, map => map.MapFrom(origem => origem.addressZipCode))
                .ForPath(destino => destino.Cliente.Endereco, map => map.MapFrom(origem => origem.addressStreet))
                .ForPath(destino => destino.Cliente.NumeroEndereco, map => map.MapFrom(origem => origem.addressNumber))
                .ForPath(destino => destino.Cliente.Bairro, map => map.MapFrom(origem => origem.districtName))
                .ForPath(destino => destino.Cliente.Referencia, map => map.MapFrom(origem => origem.addressComment))
                .ForPath(destino => destino.Cliente.CodigoCidade, map => map.MapFrom(origem => origem.CodigoCidade))
                .ForPath(destino => destino.Cliente.NomeCidade, map => map.MapFrom(origem => origem.cityName))
                .ForPath(destino => destino.Cliente.SiglaUf, map => map.MapFrom(origem => origem.stateAbbreviation))
                .ForPath(destino => destino.Cliente.CodigoSegmento, map => map.MapFrom(origem => origem.ClienteCodigoSegmento))
                .ForMember(destino => destino.QuantidadeParcelaCartao, map => map.MapFrom(origem => !string.IsNullOrWhiteSpace(origem.FormasDePagamento[0].NumeroParcelasPagamento) &&
                                                                                                     origem.FormasDePagamento[0].NumeroParcelasPagamento.Trim() != "0" ?
                                                                                                     Convert.ToInt32(origem.FormasDePagamento[0].NumeroParcelasPagamento) :
                                                                                                     1))
                .ForMember(destino => destino.IdPedidoOrigem, map => map.MapFrom(origem => origem.code))
                .ForMember(destino => destino.Produtos, map => map.MapFrom(origem => origem.items))
                .ForMember(destino => destino.NumeroPedidoIntegrador, map => map.MapFrom(origem => origem.code))
                .ForMember(destino => destino.DataPedidoIntegrador, map => map.MapFrom(origem => origem.created))
                .ForMember(destino => destino.OutrasDespesasInclusas, map => map.MapFrom(origem => origem.interestAmount))
                .ForMember(destino => destino.ValorFrete, map => map.MapFrom(origem => origem.ValorFrete))
                .ForMember(destino => destino.ValorDesconto, map => map.MapFrom(origem => origem.discount))
                .ForMember(destino => destino.TotalPedido, map => map.MapFrom(origem => origem.paidAmount))
                .ForMember(destino => destino.IdPedidoIntegrador, map => map.MapFrom(origem => origem.Id))
                .ForMember(destino => destino.Observacao, map => map.MapFrom(origem => origem.code))
                .ForMember(destino => destino.StatusPedidoIntegrador, map => map.MapFrom(origem => origem.statusDescription.Trim().ToUpper()));


            // Order line item to local product. Used by the map above when it maps items into
            // Produtos.
            CreateMap<PedidoDetalhadoIderisDto.Item, ProdutoDto>()
                .ForMember(destino => destino.Quantidade, map => map.MapFrom(origem => origem.quantity))
                .ForMember(destino => destino.Preco, map => map.MapFrom(origem => origem.unitPrice))
                .ForMember(destino => destino.Codigo, map => map.MapFrom(origem => origem.codeProduct));

            // Builds the integration-control record from a detailed order, using the same
            // upper-cased status and integrator fields as the order maps.
            CreateMap<PedidoDetalhadoIderisDto, ControleIntegracaoPedidoECommerceDto>()
                .ForMember(destino => destino.MarketPlace, map => map.MapFrom(origem => origem.marketplaceName))
                .ForMember(destino => destino.IdPedidoIntegrador, map => map.MapFrom(origem => origem.Id))
                .ForMember(destino => destino.NumeroPedidoIntegrador, map => map.MapFrom(origem => origem.code))
                .ForMember(destino => destino.StatusPedidoIntegrador, map => map.MapFrom(origem => origem.statusDescription.Trim().ToUpper()))
                .ForMember(destino => destino.DataPedidoIntegrador, map => map.MapFrom(origem => origem.created));

            // Payment to payment control record. Blank or null installments give 1, but unlike the
            // order map a "0" is kept as 0. Non-numeric text throws.
            CreateMap<PedidoDetalhadoIderisDto.Payment, ControleIntegracaoPedidoPagamentosDto>()
                .ForMember(destino => destino.OidTipoDocumentoOuAdmCartao, map => map.MapFrom(origem => origem.CodigoTipoDocumento))
                .ForMember(destino => destino.NomeDocumentoIntegrador, map => map.MapFrom(origem => origem.type))
                .ForMember(destino => destino.DataPagamento, map => map.MapFrom(origem => origem.approved))
                .ForMember(destino => destino.NumeroParcelas, map => map.MapFrom(origem => !string.IsNullOrWhiteSpace(origem.NumeroParcelasPagamento) ?
                                                                                    Convert.ToInt32(origem.NumeroParcelasPagamento) : 1))
                .ForMember(destino => destino.AutorizacaoCartao, map => map.MapFrom(origem => origem.code));

            // Exception to error record. Detalhamento is the inner exception message (or empty
            // when there is none) followed by " | Stack: " and the stack trace, so an exception
            // with no inner one yields text starting with " | Stack: ".
            CreateMap<Exception, ElmahErrorDto>()
               .ForMember(destino => destino.Mensagem,
                   x => x.MapFrom(origem => origem.Message))
               .ForMember(destino => destino.Detalhamento,
                   x => x.MapFrom(origem => (origem.InnerException != null ? origem.InnerException.Message : "") + " | Stack: " + origem.StackTrace))
               .ForMember(destino => destino.Origem,
                   x => x.MapFrom(origem => origem.Source));

            // Local product to outgoing product. The real weight and dimensions go to the plain
            // fields, and the freight values go to the Embalagem fields. Both ValorCusto and
            // ValorVenda receive PrecoVenda. The image list comes from CaminhoImagemProduto.
            CreateMap<ProdutoECommerceDto, ProdutoReturnDto>()
              .ForMember(destino => destino.Sku,
                  x => x.MapFrom(origem => origem.CodigoProdutoIntegrador))
              .ForMember(destino => destino.DescricaoLonga,
                  x => x.MapFrom(origem => origem.Descricao))
              .ForMember(destino => destino.MarcaId,
                  x => x.MapFrom(origem => origem.CodigoMarca))
              .ForMember(destino => destino.DepartamentoId,
                  x => x.MapFrom(origem => origem.CodigoDepartamento))
              .ForMember(destino => destino.CategoriaId,
                  x => x.MapFrom(origem => origem.CodigoSubCategoria))
              .ForMember(destino => destino.Peso,
                  x => x.MapFrom(origem => origem.PesoRealKg))
              .ForMember(destino => destino.Comprimento,
                  x => x.MapFrom(origem => origem.ComprimentoRealCm))
              .ForMember(destino => destino.Largura,
                  x => x.MapFrom(origem => origem.LarguraRealCm))
              .ForMember(destino => destino.Altura,
                  x => x.MapFrom(origem => origem.AlturaRealCm))
              .ForMember(destino => destino.PesoEmbalagem,
                  x => x.MapFrom(origem => origem.PesoParaFreteKg))
              .ForMember(destino => destino.ComprimentoEmbalagem,
                  x => x.MapFrom(origem => origem.ComprimentoParaFreteCm))
              .ForMember(destino => destino.LarguraEmbalagem,
                  x => x.MapFrom(origem => origem.LarguraParaFreteCm))
              .ForMember(destino => destino.AlturaEmbalagem,
                  x => x.MapFrom(origem => origem.AlturaParaFreteCm))
              .ForMember(destino => destino.ValorCusto,
                  x => x.MapFrom(origem => origem.PrecoVenda))
              .ForMember(destino => destino.ValorVenda,
                  x => x.MapFrom(origem => origem.PrecoVenda))
              .ForMember(destino => destino.CaminhoImagem,
                  CaminhoImagemProduto);


            // Stock snapshot to warehouse stock record. The quantity to be integrated goes to
            // QuantidadeDisponivelIntegrada, and the query timestamp becomes DataEnvio.
            CreateMap<EstoqueECommerceDto, EstoqueArmazemECommerceDto>()
            .ForMember(destino =>
                destino.CodigoProdutoERP,
                x => x.MapFrom(origem => origem.CodigoProdutoErp)
            ).ForMember(destino =>
                destino.QuantidadeDisponivelIntegrada,
                x => x.MapFrom(origem => origem.QuantidadeDisponivelASerIntegrada)
            ).ForMember(destino =>
                destino.IdArmazemErp,
                x => x.MapFrom(origem => origem.IdArmazemErp)
            ).ForMember(destino =>
                destino.CodigoInternoERP,
                x => x.MapFrom(origem => origem.CodigoInternoErp)
            ).ForMember(destino =>
                destino.IdProdutoIntegrador,
                x => x.MapFrom(origem => origem.IdProdutoIntegrador)
            ).ForMember(destino =>
                destino.DataEnvio,
                x => x.MapFrom(origem => origem.DataHoraConsulta)
            ).ForMember(destino =>
                destino.OidPlataforma,
                x => x.MapFrom(origem => origem.OidPlataforma)
            ).ForMember(destino =>
                destino.QuantidadeDisponivelERP,
                x => x.MapFrom(origem => origem.QuantidadeDisponivelErp)
            ).ForMember(destino =>
                destino.QuantidadeReservadaERP,
                x => x.MapFrom(origem => origem.QuantidadeReservadaErp)
            );

            // Same source mapped to the stock log record, with the same product, quantity and
            // platform fields but without explicit warehouse id or send date. Any such destination
            // members are left to name matching.
            CreateMap<EstoqueECommerceDto, MuLogEstoqueArmazemECommerceDto>()
            .ForMember(destino =>
                destino.CodigoProdutoERP,
                x => x.MapFrom(origem => origem.CodigoProdutoErp)
            ).ForMember(destino =>
                destino.CodigoInternoERP,
                x => x.MapFrom(origem => origem.CodigoInternoErp)
            ).ForMember(destino =>
                destino.IdProdutoIntegrador,
                x => x.MapFrom(origem => origem.IdProdutoIntegrador)
            ).ForMember(destino =>
                destino.QuantidadeDisponivelIntegrada,
                x => x.MapFrom(origem => origem.QuantidadeDisponivelASerIntegrada)
            ).ForMember(destino =>
                destino.OidPlataforma,
                x => x.MapFrom(origem => origem.OidPlataforma)
            ).ForMember(destino =>
                destino.QuantidadeDisponivelERP,
                x => x.MapFrom(origem => origem.QuantidadeDisponivelErp)
            ).ForMember(destino =>
                destino.QuantidadeReservadaERP,
                x => x.MapFrom(origem => origem.QuantidadeReservadaErp)
            );

        }
    }
}
