/*
 * Exercises MURepository's reads and writes end to end. The repository is built directly on a new
 * MURepositoryBase with no substitutes, so each test's outcome depends on the records the backend
 * holds. Every test has the same arrange-act-assert shape: build a filter or request DTO, call one
 * repository method, then check the returned envelope's HasError flag and, where relevant, its
 * Data payload. The master-data write tests accept either success or one exact duplicate-record
 * message, so they can be rerun. Many tests assert concrete identifiers, counts and confirmation
 * texts, which ties them to particular records and message strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using MonitorIntegracaoECommerce.Business.Services;
using MonitorIntegracaoECommerce.Configuration;
using MonitorIntegracaoECommerce.Enums;
using MonitorIntegracaoECommerce.Infrastructure.MU;
using MonitorIntegracaoECommerce.Infrastructure.MU.DTO;
using MonitorIntegracaoECommerce.Infrastructure.MU.DTO.Geral;
using Xunit;

namespace MonitorIntegracaoECommerce.Test.Infrastructure.MU
{
    /// <summary>
    /// xUnit creates a new instance of this class for each test, so the constructor runs before
    /// every test and no repository state is shared between tests.
    /// </summary>
    public class MURepositoryTest
    {
        /// <summary>
        /// Set only in the constructor and used by the single test running on this instance.
        /// </summary>
        private readonly MURepository _muRepository;

        /// <summary>
        /// The real MURepositoryBase is passed in rather than a fake, so every call below goes
        /// through the repository's actual data access.
        /// </summary>
        public MURepositoryTest()
        {
            // Arrange
            _muRepository = new MURepository(new MURepositoryBase());
        }

        /// <summary>
        /// The same Codigo and Descricao are sent on every run, so from the second run on the
        /// insert is expected to fail as a duplicate; both outcomes are accepted.
        /// </summary>
        [Fact]
        public void GravarMarcaGeralIderis()
        {
            // Arrange            
            var request = new DadosAdicionaisProdutoECommerceDto() { Codigo = 1, Descricao = "Geral" };

            // Act
            var response = _muRepository.GravarDadosAdicionaisProdutoECommerceApiMU(request, nameof(TipoCadastroDadosAdicionaisEnum.MarcaECommerce));

            // Assert
            if (response.HasError)
            {
                // Only this exact duplicate text counts as an acceptable failure; any other error,
                // or the same text with a different Codigo or OidPlataforma, fails the assertion.
                Assert.True(response.HasError && response.Error.UserMessage == "Não foi possível inserir marca! Motivo: Marca já cadastrada para Código [1] e OidPlataforma [39598] informados.");
            }
            else
            {
                Assert.True(response.HasError == false);
            }
        }

        /// <summary>
        /// Uses Codigo 8 rather than 1, and the expected message below embeds that same code, so
        /// changing one requires changing the other.
        /// </summary>
        [Fact]
        public void GravarDepartamentoGeralIderis()
        {
            // Arrange            
            var request = new DadosAdicionaisProdutoECommerceDto() { Codigo = 8, Descricao = "Geral" };

            // Act
            var response = _muRepository.GravarDadosAdicionaisProdutoECommerceApiMU(request, nameof(TipoCadastroDadosAdicionaisEnum.DepartamentoECommerce));

            // Assert
            if (response.HasError)
            {
                // The wording must match character for character for this branch to pass.
                Assert.True(response.HasError && response.Error.UserMessage == "Não foi possível inserir departamento! Motivo: Departamento já cadastrada para Código [8] e OidPlataforma [39598] informados.");
            }
            else
            {
                Assert.True(response.HasError == false);
            }
        }

        /// <summary>
        /// The type argument is the enum member's name produced by nameof, not its numeric value,
        /// and it selects which kind of record is written.
        /// </summary>
        [Fact]
        public void GravarCategoriaGeralIderis()
        {
            // Arrange            
            var request = new DadosAdicionaisProdutoECommerceDto() { Codigo = 1, Descricao = "Geral" };

            // Act
            var response = _muRepository.GravarDadosAdicionaisProdutoECommerceApiMU(request, nameof(TipoCadastroDadosAdicionaisEnum.CategoriaECommerce));

            // Assert
            if (response.HasError)
            {
                Assert.True(response.HasError && response.Error.UserMessage == "Não foi possível inserir categoria! Motivo: Categoria já cadastrada para Código [1] e OidPlataforma [39598] informados.");
            }
            else
            {
                Assert.True(response.HasError == false);
            }
        }

        /// <summary>
        /// Same request as the brand and category tests, so Codigo 1 appears in this duplicate
        /// message as well.
        /// </summary>
        [Fact]
        public void GravarSubCategoriaGeralIderis()
        {
            // Arrange            
            var request = new DadosAdicionaisProdutoECommerceDto() { Codigo = 1, Descricao = "Geral" };

            // Act
            var response = _muRepository.GravarDadosAdicionaisProdutoECommerceApiMU(request, nameof(TipoCadastroDadosAdicionaisEnum.SubCategoriaECommerce));

            // Assert
            if (response.HasError)
            {
                // The first part of the text uses lowercase subcategoria and the part after Motivo
                // a capitalised Subcategoria; both must match exactly.
                Assert.True(response.HasError && response.Error.UserMessage == "Não foi possível inserir subcategoria! Motivo: Subcategoria já cadastrada para Código [1] e OidPlataforma [39598] informados.");
            }
            else
            {
                Assert.True(response.HasError == false);
            }
        }

        /// <summary>
        /// The filter restricts the query to the PRODUTO integration object and passes the update
        /// date as an ISO 8601 string with a -03:00 offset rather than as a DateTime.
        /// </summary>
        [Fact]
        public void ObterProdutosErpParaSalvarNoEcommerce()
        {
            // Arrange   
            var filtro = new FiltroMuDto
            {
                OidPlataforma = 39598,
                ObjetoIntegracao = ObjetoIntegracaoECommerce.PRODUTO.ToString(),
                DataAtualizacao = "2020-01-01T18:30:39.3675902-03:00"
            };

            // Act
            var response = _muRepository.ObterProdutosErpParaSalvarNoEcommerce(filtro);

            // Assert
            Assert.True(response.HasError == false);
            // HasEntities must be true, so at least one product must match the filter.
            Assert.True(response.Data.HasEntities);
        }

        /// <summary>
        /// Writes a control record with fixed order numbers on every run; only success and a true
        /// Data flag are checked.
        /// </summary>
        [Fact]
        public void GerarControleIntegracaoNotaFiscalPedidoECommerce()
        {
            // Arrange
            var request = new ControleIntegracaoNotaFiscalPedidoDto()
            { OidPlataforma = 39598, NumeroPedidoErp = 999, NumOrd = 999 };

            // Act
            var response = _muRepository.GerarControleIntegracaoNotaFiscalPedidoECommerce(request);

            // Assert
            Assert.True(response.HasError == false);
            // Data is a boolean here, so the call must report true, not merely finish without an
            // error.
            Assert.True(response.Data);
        }

        /// <summary>
        /// Only the absence of an error is checked, so an empty stock result also passes.
        /// </summary>
        [Fact]
        public void ObterEstoqueErpParaSalvarNoEcommerce()
        {
            // Arrange
            var filtro = new FiltroMuDto
            {
                OidPlataforma = 39598
            };

            // Act
            var response = _muRepository.ObterEstoqueErpParaSalvarNoEcommerce(filtro);

            // Assert
            Assert.True(response.HasError == false);
        }

        /// <summary>
        /// Differs from the test above only by ConsiderarDataUltimaAtualizacaoEstoque; with that
        /// flag set the result must come back empty, so the two tests together pin the flag's
        /// effect.
        /// </summary>
        [Fact]
        public void ObterEstoqueErpParaSalvarNoEcommerceSemResultado()
        {
            // Arrange
            var filtro = new FiltroMuDto
            {
                OidPlataforma = 39598,
                ConsiderarDataUltimaAtualizacaoEstoque = true
            };

            // Act
            var response = _muRepository.ObterEstoqueErpParaSalvarNoEcommerce(filtro);

            // Assert
            Assert.True(response.HasError == false);
            Assert.True(!response.Data.HasEntities);
        }

        /// <summary>
        /// IdMercadoERP 1 must map to the payment-plan method, and IdMercadoERP 99 in the next test
        /// to the payment-form method; each test asserts that exactly one of the two flags is set.
        /// </summary>
        [Fact]
        public void ObterMetodoMapeamentoDocumentoECommerceComPlanoPagamento()
        {
            // Arrange
            var filtro = new FiltroMetodoMapeamentoDocumentoDto() { IdMercadoERP = 1 };

            // Act
            var response = _muRepository.ObterMetodoMapeamentoDocumentoECommerce(filtro);

            // Assert
            Assert.True(response.HasError == false);

            // Checking for null first means a missing Data fails as an assertion before the flag
            // checks below dereference it.
            Assert.True(response.Data != null);
            Assert.True(response.Data.UtilizarPlanoPagamento);
            Assert.True(!response.Data.UtilizarFormaPagamento);
        }

        [Fact]
        public void ObterMetodoMapeamentoDocumentoECommerceComFormaPagamento()
        {
            // Arrange
            var filtro = new FiltroMetodoMapeamentoDocumentoDto() { IdMercadoERP = 99 };

            // Act
            var response = _muRepository.ObterMetodoMapeamentoDocumentoECommerce(filtro);

            // Assert
            Assert.True(response.HasError == false);

            Assert.True(response.Data != null);
            Assert.True(!response.Data.UtilizarPlanoPagamento);
            Assert.True(response.Data.UtilizarFormaPagamento);
        }

        /// <summary>
        /// A filter with no fields set is sent; the test only requires at least one item back.
        /// </summary>
        [Fact]
        public void ObterConfiguracaoPlataformaEcommerce()
        {
            // Arrange
            var filtro = new FiltroConfiguracaoPlataformaDto();

            // Act
            var response = _muRepository.ObterConfiguracaoPlataformaEcommerce(filtro);

            // Assert
            Assert.True(response.HasError == false);
            Assert.True(response.Data.HasItems());
        }

        /// <summary>
        /// The parameter name comes from nameof on a ParametrizacaoService member, so renaming that
        /// member changes the string sent to the repository.
        /// </summary>
        [Fact]
        public void ObterParametrizacaoEcommerceStatusPedidoImportar()
        {
            // Arrange
            var filtro = new FiltroParametrizacoesECommerceDto()
            {
                NomeInternoParametro = nameof(ParametrizacaoService.STATUS_PEDIDO_IMPORTAR),
                OidFilial = 1261331547
            };

            // Act
            var response = _muRepository.ObterParametrizacaoEcommerce(filtro);

            // Assert
            Assert.True(response.HasError == false);
            Assert.True(response.Data.HasItems());
        }

        /// <summary>
        /// Same filial and call as the test above; this one also checks Data for null before
        /// calling HasItems.
        /// </summary>
        [Fact]
        public void ObterParametrizacaoEcommerceCadastrarClientesComLetraMaiuscula()
        {
            // Arrange
            var filtro = new FiltroParametrizacoesECommerceDto()
            {
                NomeInternoParametro = nameof(ParametrizacaoService.CADASTRAR_CLIENTES_COM_LETRAS_MAIUSCULAS),
                OidFilial = 1261331547
            };

            // Act
            var response = _muRepository.ObterParametrizacaoEcommerce(filtro);

            // Assert
            Assert.True(response.HasError == false);
            Assert.True(response.Data != null);
            Assert.True(response.Data.HasItems());
        }

        /// <summary>
        /// Resolves the state from ObterDicionarioUF by its upper-case full name; if the key is
        /// absent, uf is null and the filter falls back to CodigoEstado 0.
        /// </summary>
        [Fact]
        public void ObterCidadesPorEstado()
        {
            // Arrange  
            var ufEstado = _muRepository.ObterDicionarioUF().TryGetValue("MINAS GERAIS", out var uf) ? uf : null;

            // With the state found, the city name is looked up within it and at least one match is
            // required.
            var filtro = new FiltroCidadeDto()
            {
                CodigoEstado = ufEstado != null ? ufEstado.Codigo : 0,
                NomeCidade = "POÇOS DE CALDAS"
            };

            // Act
            var response = _muRepository.ObterCidadesPorEstado(filtro);

            // Assert
            Assert.True(response.HasError == false);
            Assert.True(response.Data.HasItems());
        }

        /// <summary>
        /// When the key is absent, uf is null and CodigoEstado becomes 0; the test then requires an
        /// empty list and no error rather than a failure.
        /// </summary>
        [Fact]
        public void ObterCidadesPorEstadoErro()
        {
            // Arrange  
            var ufEstado = _muRepository.ObterDicionarioUF().TryGetValue("Miasdrais", out var uf) ? uf : null;

            var filtro = new FiltroCidadeDto()
            {
                CodigoEstado = ufEstado != null ? ufEstado.Codigo : 0,
                NomeCidade = "POÇOS DE CALDAS"
            };

            // Act
            var response = _muRepository.ObterCidadesPorEstado(filtro);

            // Assert
            Assert.True(response.HasError == false);
            Assert.True(!response.Data.HasItems());
        }

        /// <summary>
        /// The four mapping tests form a grid: the market is given either by
        /// CodigoMercadoIntegrador or by IdMercadoERP, crossed with the document name Teste Monitor
        /// or boleto, and every combination must return items.
        /// </summary>
        [Fact]
        public void ObterMapeamentoPlanoDePagamentoComCodigoMercadoSemNome()
        {
            // Arrange
            var filtroPlanoPagamento = new FiltroMapeamentoPlanoDePagamentoDto()
            {
                OidPlataforma = 39598,
                CodigoMercadoIntegrador = "B2W - Americanas",
                NomeDocumentoIntegrador = "Teste Monitor"
            };

            // Act
            var response = _muRepository.ObterMapeamentoPlanoDePagamento(filtroPlanoPagamento);

            // Assert
            Assert.True(response.HasError == false);
            Assert.True(response.Data.HasItems());
        }

        /// <summary>
        /// Same document name as above, but the market is given only through IdMercadoERP, with
        /// CodigoMercadoIntegrador left unset.
        /// </summary>
        [Fact]
        public void ObterMapeamentoPlanoDePagamentoComIdMercadoSemNOme()
        {
            // Arrange
            var filtroPlanoPagamento = new FiltroMapeamentoPlanoDePagamentoDto()
            {
                OidPlataforma = 39598,
                IdMercadoERP = 1,
                NomeDocumentoIntegrador = "Teste Monitor"
            };

            // Act
            var response = _muRepository.ObterMapeamentoPlanoDePagamento(filtroPlanoPagamento);

            // Assert
            Assert.True(response.HasError == false);
            Assert.True(response.Data.HasItems());
        }

        [Fact]
        public void ObterMapeamentoPlanoDePagamentoComCodigoMercadoComNome()
        {
            // Arrange
            var filtroPlanoPagamento = new FiltroMapeamentoPlanoDePagamentoDto()
            {
                OidPlataforma = 39598,
                CodigoMercadoIntegrador = "B2W - Americanas",
                NomeDocumentoIntegrador = "boleto"
            };

            // Act
            var response = _muRepository.ObterMapeamentoPlanoDePagamento(filtroPlanoPagamento);

            // Assert
            Assert.True(response.HasError == false);
            Assert.True(response.Data.HasItems());
        }

        [Fact]
        public void ObterMapeamentoPlanoDePagamentoComIdMercadoComNome()
        {
            // Arrange
            var filtroPlanoPagamento = new FiltroMapeamentoPlanoDePagamentoDto()
            {
                OidPlataforma = 39598,
                IdMercadoERP = 1,
                NomeDocumentoIntegrador = "boleto"
            };

            // Act
            var response = _muRepository.ObterMapeamentoPlanoDePagamento(filtroPlanoPagamento);

            // Assert
            Assert.True(response.HasError == false);
            Assert.True(response.Data.HasItems());
        }

        /// <summary>
        /// Only error-free completion is asserted, so an order number that matches nothing still
        /// passes.
        /// </summary>
        [Fact]
        public void ObterControleIntegracaoPedidoECommerce()
        {
            // Arrange
            var filtroControleIntegracao = new FiltroControleIntegracaoPedidoECommerceDto()
            {
                OidPlataforma = 39598,
                NumeroPedidoIntegrador = "AC231321321"
            };

            // Act
            var response = _muRepository.ObterControleIntegracaoPedidoECommerce(filtroControleIntegracao);

            // Assert
            Assert.True(response.HasError == false);
        }

        /// <summary>
        /// As in the test above, only HasError is checked; the returned mapping contents are not
        /// inspected.
        /// </summary>
        [Fact]
        public void ObterMapeamentoFormaPagamentoTipoDocumento()
        {
            // Arrange
            var filtro = new FiltroMapeamentoFormaPagamentoTipoDocumentoDto()
            {
                OidPlataforma = 39598,
                NomeDocumentoIntegrador = "Teste Monitor"
            };

            // Act
            var response = _muRepository.ObterMapeamentoFormaPagamentoTipoDocumento(filtro);

            // Assert
            Assert.True(response.HasError == false);
        }

        /// <summary>
        /// Looks up by platform plus integrator product code; the product must be found for Data to
        /// be non-null.
        /// </summary>
        [Fact]
        public void ObterProdutoErp()
        {
            // Arrange
            var filtro = new FiltroProdutoMuDto()
            {
                OidPlataforma = 39598,
                CodigoProdutoIntegrador = "49184"
            };

            // Act
            var response = _muRepository.ObterProdutoErp(filtro);

            // Assert
            Assert.True(response.HasError == false);
            Assert.True(response.Data != null);
        }

        /// <summary>
        /// Filters by parameter name alone, with no OidFilial, unlike the
        /// ObterParametrizacaoEcommerce tests above.
        /// </summary>
        [Fact]
        public void ObterParametroEcommerce()
        {
            // Arrange
            var filtroParametroECommerce = new FiltroParametroECommerceDto()
            {
                NomeInternoParametro = nameof(ParametrizacaoService.STATUS_PEDIDO_IMPORTAR)
            };

            // Act
            var response = _muRepository.ObterParametroEcommerce(filtroParametroECommerce);

            // Assert
            Assert.True(response.HasError == false);
            Assert.True(response.Data.HasItems());
        }

        /// <summary>
        /// Data holds the repository's confirmation text, and the assertion below compares it
        /// exactly, so any change to that message breaks this test.
        /// </summary>
        [Fact]
        public void SalvarMuLogIntegracaoSite()
        {
            // Arrange
            var request = new MuLogIntegracaoSiteDto
            {
                Objeto = "MARCA",
                Codigo = "ID999",
                Operacao = "I",
                Estacao = "PC-TESTE01",
                UsuarioWS = "TESTE",
                Protocolo = "2020999",
                StatusProtocolo = "FINALIZADO",
                CodigoProdutoIntegrador = "ID8888"
            };

            // Act
            var response = _muRepository.GravarMuLogIntegracaoSite(request);

            // Assert
            Assert.True(response.HasError == false);
            Assert.True(response.Data == "MU Log Integração E-Commerce Gravado com Sucesso!");
        }

        /// <summary>
        /// Builds a mapper from MappingProfile, so the same Exception-to-ElmahErrorDto map the
        /// application uses produces the record being written.
        /// </summary>
        [Fact]
        public void GravarElmah()
        {
            // Arrange
            var mapperConfiguration = new MapperConfiguration(cfg => { cfg.AddProfile<MappingProfile>(); });
            var mapper = new AutoMapper.Mapper(mapperConfiguration);

            var ex = new Exception("TesteMonitor");
            // AutoMapper throws if MappingProfile declares no map from Exception to ElmahErrorDto,
            // and the test then fails before the repository is called.
            var erro = mapper.Map<ElmahErrorDto>(ex);
            // Origem is set after mapping, so the stored record carries this fixed label whatever
            // the profile produced for it.
            erro.Origem = "Teste Monitor ECommerce";

            // Act
            var response = _muRepository.GravarDadosElmahErrorApiMU(erro);

            // Assert
            Assert.True(response.HasError == false);
        }

        /// <summary>
        /// ComandoErro holds a long, multi-field text; the test passes only if the repository
        /// stores it and returns the exact confirmation string.
        /// </summary>
        [Fact]
        public void SalvarMuLogErroSite()
        {
            // Arrange
            var request = new MuLogErroSiteDto
            {
                Objeto = "MARCA",
                Codigo = "ID999",
                Operacao = "CON",
                Estacao = "PC-TESTE01",
                MensagemErro = "MSGERRO TESTE",
                ComandoErro =
                    "POST http://localhost:9990/api/venda/orcamento/criar  {  \"token\": \"TOKEN_PLACEHOLDER\",  \"DataCriacao\": \"2018-07-04\",  \"CodigoVendedor\": \"02023\",  \"OidFilial\": 1224953,  \"OidTpo\": 2352811,  \"ParcelarFrete\": false,  \"EmailPedido\": \"comprador@loja.example\",  \"cliente\": {  \"Nome\": \"Cliente Exemplo\",  \"RazaoSocial\": \"\",  \"CpfCnpj\": \"00000000000\",  \"Email\": \"\",  \"Telefone\": \"00\",  \"Celular\": \"\",  \"InscricaoEstadual\": \"\",  \"CodigoSegmento\": 2230521,  \"Cep\": \"00000000\",  \"Endereco\": \"Rua Exemplo\",  \"NumeroEndereco\": \"100\",  \"ComplementoEndereco\": \"Apto 1\",  \"Bairro\": \"Centro\",  \"CodigoCidade\": \"155100\",  \"NomeCidade\": \"Fortaleza\",  \"SiglaUf\": \"CE\",  \"Referencia\": \"Apto 1\"  },  \"Situacao\": \"1\",  \"codigoFormaPagamento\": 1250329402,  \"codigoTipoDocumento\": 2253839,  \"TotalPedido\": 2299,  \"ValorDesconto\": 0,  \"ValorFrete\": 0,  \"PrevisaoEntrega\": \"2020-01-11\",  \"Transportadora\": {  \"CodigoTransportadora\": \"085\",  \"TipoFrete\": 9  },  \"OrigemPedido\": 38729,  \"IdPedidoOrigem\": \"TESTE#BWW-Submarino-350062588903#1\",  \"Parcelas\": [  {  \"IdTipoDocumento\": 2253839,  \"Valor\": 2299,  \"QuantidadeParcelasCartao\": 10,  \"ValorParcelasCartao\": 229.9,  \"Vencimento\": \"2018-07-04\"  }  ],  \"Produtos\": [  {  \"Codigo\": \"00006\",  \"Quantidade\": 1,  \"Preco\": 2299,  \"TipoEntregaPedido\": \"F\"  }  ] } "
            };

            // Act
            var response = _muRepository.GravarMuLogErroSite(request);

            // Assert
            Assert.True(response.HasError == false);
            Assert.True(response.Data == "MU Log Erro E-Commerce Gravado com Sucesso!");
        }

        /// <summary>
        /// Only checks that a response object comes back; its contents are not inspected.
        /// </summary>
        [Fact]
        public void ObterDataHoraBancoDeDadosTest()
        {
            // Act
            var response = _muRepository.ObterDataHoraBancoDeDados();

            // Assert
            Assert.True(response != null);
        }

        /// <summary>
        /// Requests page 1 with 10 entries per page; neither the count nor the page contents are
        /// asserted.
        /// </summary>
        [Fact]
        public void ObterProtocolosPendentesIntegracaoProduto()
        {
            // Arrange
            var filtroProtocoloPendenteIntegracao = new FiltroMuDto
            {
                OidPlataforma = 39598,
                ObjetoIntegracao = ObjetoIntegracaoECommerce.PRODUTO.ToString(),
                NumeroPagina = 1,
                TamanhoPagina = 10
            };

            // Act
            var response = _muRepository.ObterProtocolosPendentesIntegracaoProduto(filtroProtocoloPendenteIntegracao);

            // Assert
            Assert.True(response != null);
            Assert.True(response.HasError == false);
        }

        /// <summary>
        /// The status is the enum member name from nameof, so the string PENDENTE is what the
        /// repository receives for the record with this Id.
        /// </summary>
        [Fact]
        public void AtualizarStatusMuLogIntegracaoSite()
        {
            // Arrange
            var data = new MuLogIntegracaoSiteDto
            {
                Id = 14034,
                StatusProtocolo = nameof(StatusProtocoloIntegarcaoECommerce.PENDENTE),
                Protocolo = "987456",
                CodigoProdutoIntegrador = "49867"
            };

            // Act
            var result = _muRepository.AtualizarStatusMuLogIntegracaoSite(data);

            // Assert
            Assert.True(result != null);
            Assert.True(result.HasError == false);
            // Equals compares the confirmation string exactly, the same as the == checks used in
            // earlier tests.
            Assert.True(result.Data.Equals("Status Protocolo MU Log Integração E-Commerce Atualizado com Sucesso!"));
        }

        /// <summary>
        /// IntegradoSite is the integer 1 in this DTO, whereas later DTOs use a bool property of
        /// the same name.
        /// </summary>
        [Fact]
        public void GravarIdProdutoIntegradorApiMU()
        {
            // Arrange
            var data = new GravarIdProdutoIntegradorDto
            {
                IdProdutoIntegrador = 99,
                IdProdutoErp = 20,
                CodigoProdutoIntegrador = "987456",
                IntegradoSite = 1
            };

            // Act
            var result = _muRepository.GravarIdProdutoIntegradorApiMU(data);

            // Assert
            Assert.True(result != null);
            Assert.True(result.HasError == false);
            Assert.True(result.Data.Equals("Integração Produto E-Commerce Atualizada com Sucesso!"));
        }

        /// <summary>
        /// DataEnvio uses DateTime.Now, so each run writes a different timestamp for the same
        /// warehouse and product.
        /// </summary>
        [Fact]
        public void GravarEstoqueArmazemECommerce()
        {
            // Arrange
            var estoqueDto = new EstoqueArmazemECommerceDto
            {
                IdArmazemErp = 1,
                CodigoProdutoERP = "49955",
                QuantidadeDisponivelIntegrada = 9,
                DataEnvio = DateTime.Now
            };

            // Act
            var result = _muRepository.GravarEstoqueArmazemECommerce(estoqueDto);

            // Assert
            Assert.True(result != null);
            Assert.True(result.HasError == false);
            Assert.True(result.Data.Equals("Estoque Armazem E-Commerce Gravado com Sucesso!"));
        }

        /// <summary>
        /// Only the confirmation text is asserted; the stored quantities are not read back.
        /// </summary>
        [Fact]
        public void GravarMuLogEstoqueArmazem()
        {
            // Arrange
            var muLogEstoqueDto = new MuLogEstoqueArmazemECommerceDto
            {
                CodigoArmazemIntegrador = "Teste",
                CodigoProdutoERP = "49955",
                CodigoInternoERP = "49955",
                IdProdutoIntegrador = 999,
                QuantidadeDisponivelIntegrada = 9,
                QuantidadeDisponivelERP = 15,
                QuantidadeReservadaERP = 10
            };

            // Act
            var result = _muRepository.GravarMuLogEstoqueArmazem(muLogEstoqueDto);

            // Assert
            Assert.True(result != null);
            Assert.True(result.HasError == false);
            Assert.True(result.Data.Equals("MU Log Estoque E-Commerce Gravado com Sucesso!"));
        }

        /// <summary>
        /// Count &gt; 0 requires at least one non-closed order for the platform.
        /// </summary>
        [Fact]
        public void ObterPedidosNaoEncerrados()
        {
            // Arrange
            var filtros = new FiltroMuDto()
            {
                OidPlataforma = 39598
            };

            // Act
            var result = _muRepository.ObterPedidosNaoEncerrados(filtros);

            // Assert
            Assert.True(result != null);
            Assert.True(result.HasError == false);
            Assert.True(result.Data.Count > 0);
        }

        #region `Testes mais recentes`

        /// <summary>
        /// Tests in this region pin concrete ERP record numbers, so they pass only while those
        /// records keep exactly these values.
        /// </summary>
        [Fact]
        public void ObterNotasVendaPedidoECommerce()
        {
            // Arrange
            var filtro = new FiltroControleIntegracaoPedidoECommerceDto
            {
                OidPlataforma = 39598,
                NumeroPedidoErp = 6066427,
            };

            // Act
            var result = _muRepository.ObterNotasVendaPedidoECommerce(filtro);

            // Assert
            Assert.True(result != null);
            Assert.True(result.HasError == false);

            // Exactly one note must be linked to the order; the First() calls below would throw on
            // an empty list.
            Assert.True(result.Data.Count == 1);

            Assert.True(result.Data.First().NumeroOrdem == 6699806);
            // NumeroNota is trimmed before comparison, so surrounding padding does not fail the
            // test, but the leading zero must be kept.
            Assert.True(result.Data.First().NumeroNota.Trim().Equals("018920"));
        }

        [Fact]
        public void ObterPedidosFaturadosNaoEntreguesERP()
        {
            // Arrange
            var filtro = new FiltroMuDto()
            {
                OidPlataforma = 39598
            };

            // Act
            var result = _muRepository.ObterPedidosFaturadosNaoEntreguesERP(filtro);

            // Assert
            Assert.True(result != null);
            Assert.True(result.HasError == false);
        }

        /// <summary>
        /// Uses the same order number as ObterNotasVendaPedidoECommerce, and the NumOrd asserted
        /// below equals the NumeroOrdem asserted there, so both queries must agree on the single
        /// note.
        /// </summary>
        [Fact]
        public void ObterNotasNaoEntreguesPedidoECommerceERP()
        {
            // Arrange
            var filtro = new FiltroNotasNaoEntreguesPedidoDto
            {
                OidPlataforma = 39598,
                NumPedErp = 6066427
            };

            // Act
            var result = _muRepository.ObterNotasNaoEntreguesPedidoECommerceERP(filtro);

            // Assert
            Assert.True(result != null);
            Assert.True(result.HasError == false);

            Assert.True(result.Data.Count == 1);

            Assert.True(result.Data.First().ChaveDeAcessoNFe == "31201219525302001850550020000189201776216224");
            Assert.True(result.Data.First().NumOrd == 6699806);
            // CodTran is compared as a string, the same form as the CodigoTransportadora sent in
            // RegistrarEntregaPedidoECommerce below.
            Assert.True(result.Data.First().CodTran == "129");
        }

        /// <summary>
        /// Writes the current time as the delivery date for a fixed order and NumOrd pair; Data
        /// must be true.
        /// </summary>
        [Fact]
        public void AtualizarControleEntregaNotaFiscalPedidoECommerce()
        {
            // Arrange
            var filtroControleIntegracaoNF = new ControleIntegracaoNotaFiscalPedidoDto()
            {
                NumeroPedidoErp = 6068071,
                NumOrd = 6702592,
                DataEntrega = DateTime.Now
            };

            // Act
            var result = _muRepository.AtualizarControleEntregaNotaFiscalPedidoECommerce(filtroControleIntegracaoNF);

            // Assert
            Assert.True(result != null);
            Assert.True(result.HasError == false);
            Assert.True(result.Data);
        }

        /// <summary>
        /// Only success and a true Data are asserted; the effect of the update flag is not read
        /// back.
        /// </summary>
        [Fact]
        public void RegistrarEntregaPedidoECommerce()
        {
            // Arrange
            var filtroEntrega = new RegistrarEntregaDto()
            {
                NumOrdNotaSaida = 6699891,
                DataEntrega = DateTime.Now,
                CodigoTransportadora = "129",
                AtualizarControleEntregaNotaFiscalECommerce = true
            };

            // Act
            var result = _muRepository.RegistrarEntregaPedidoECommerce(filtroEntrega);

            // Assert
            Assert.True(result != null);
            Assert.True(result.HasError == false);
            Assert.True(result.Data);
        }

        /// <summary>
        /// Calls the same ObterProdutoErp as ObterProdutoErp above, but sets only a 13-digit
        /// CodigoProdutoIntegrador and no OidPlataforma, so the lookup must succeed on the code
        /// alone.
        /// </summary>
        [Fact]
        public void TesteSkuProdutoECommerce()
        {
            // Arrange
            var filtro = new FiltroProdutoMuDto
            {
                CodigoProdutoIntegrador = "7891284017722"
            };

            // Act
            var result = _muRepository.ObterProdutoErp(filtro);

            // Assert
            Assert.True(result != null);
            Assert.True(result.HasError == false);
            Assert.NotNull(result.Data);
        }

        /// <summary>
        /// Requests up to 50 items per page and expects exactly one page containing a single entity
        /// with Id 9 and no variations.
        /// </summary>
        [Fact]
        public void BuscarProdutoECommerceApiEnterprise()
        {
            // Arrange
            var data = new ListarProdutosECommerceInputDto
            {
                OidPlataforma = 39598,
                BuscarAtualizacaoIntegrador = true,
                IntegradoSite = true,
                TamanhoPagina = 50
            };

            // Act
            var result = _muRepository.ObterProdutosECommerceApiEnterpriseMU(data);

            // Assert
            Assert.True(result != null);
            Assert.False(result.HasError);
            Assert.NotNull(result.Data);
            Assert.True(result.Data.PageCount == 1);
            Assert.True(result.Data.Entities.Count() == 1);
            // ToList is called again for each indexed check, so Entities is enumerated anew on
            // every line.
            Assert.True(result.Data.Entities.ToList()[0].Id == 9);

            Assert.False(result.Data.Entities.ToList()[0].PossuiVariacao);
        }

        /// <summary>
        /// Passes 2 as the first argument together with the DTO; only a non-null Data and no error
        /// are required.
        /// </summary>
        [Fact]
        public void PatchProdutoECommerceApiEnterprise()
        {
            // Arrange
            var data = new ConverterEmProdutoECommerceComVariacaoInputDto
            {
                OidPlataforma = 39598,
            };

            // Act
            var result = _muRepository.ConverterEmProdutoECommerceComVariacao(2, data);

            // Assert
            Assert.True(result != null);
            Assert.False(result.HasError);
            Assert.NotNull(result.Data);
        }

        /// <summary>
        /// Adds a variation to product 4 with the same Referencia on every run, so a repeated run
        /// depends on how the repository handles an existing Referencia.
        /// </summary>
        [Fact]
        public void AdicionarVariacao()
        {
            // Arrange
            var data = new CadastrarAtualizarVariacaoInputDto
            {
                OidPlataforma = 39598,
                Referencia = "00002-REF-1234567",
                CodigoProdutoECommerce = 995,
                EstoqueInfinito = false,
                IntegradoSite = true
            };


            // Act
            var result = _muRepository.AdicionarVariacao(4, data);

            // Assert
            Assert.True(result != null);
            Assert.False(result.HasError);
            Assert.NotNull(result.Data);

        }

        /// <summary>
        /// Removes SKU 37 from product 4; after the first successful run, a rerun depends on how
        /// the repository responds to a SKU that is already gone.
        /// </summary>
        [Fact]
        public void DeletarVariacao()
        {
            // Arrange
            const int idEcommerce = 4;
            const int idSku = 37;

            // Act
            var result = _muRepository.ExcluirVariacao(idEcommerce, idSku);

            // Assert
            Assert.True(result != null);
            Assert.False(result.HasError);
            Assert.NotNull(result.Data);

        }

        /// <summary>
        /// BuscarAtualizacaoIntegrador is false here, the opposite of the listing test above.
        /// </summary>
        [Fact]
        public void AtualizarProdutoECommerece()
        {
            // Arrange
            var data = new CadastrarAtualizarProdutoECommerceInputDto
            {
                OidPlataforma = 39598,
                BuscarAtualizacaoIntegrador = false
            };

            // Act
            var result = _muRepository.AtualizarProdutoECommerce(4, data);

            // Assert
            Assert.True(result != null);
            Assert.False(result.HasError);
            Assert.NotNull(result.Data);

        }

        /// <summary>
        /// Looks the parameter up by internal name with OidItem 0, and Data must equal this exact
        /// string.
        /// </summary>
        [Fact]
        public void ObterParametro()
        {
            // Arrange
            var filtroParametro = new FiltroParametroDto()
            {
                NomeInterno = "MOEDA1",
                OidItem = 0
            };

            // Act
            var result = _muRepository.ObterParametro(filtroParametro);

            // Assert
            Assert.True(result.HasError == false);
            Assert.True(result.Data == "113702");
        }
        #endregion

        /// <summary>
        /// Takes no filter; Data must be non-null and contain at least one entry.
        /// </summary>
        [Fact]
        public void ObterListaDadosBasicosFiliais()
        {
            // Act
            var result = _muRepository.ObterListaDadosBasicosFiliais();

            // Assert
            Assert.True(result.HasError == false);
            Assert.True(result.Data != null);
            Assert.True(result.Data.Count > 0);
        }
    }
}
