/*
 * Runs as a Windows service that validates its configuration on start, checks the MU API version,
 * loads the parameter dictionaries and then hands a set of integration services to a
 * GerenciadorThreads on one dedicated manager thread. The constructor stores the injected services
 * and the per-worker run flags, which are static and shared, and SetRodarTodasThreads can switch
 * all of them on before start. StartUp runs its checks in a fixed order, and any failure throws
 * before threads begin. ShutDown asks the manager to stop its threads and then waits for the
 * manager thread to end.
 */
using MonitorIntegracaoECommerce.Business.Interfaces;
using MonitorIntegracaoECommerce.Helpers;
using MonitorIntegracaoECommerce.ThreadManager;
using Serilog;
using System;
using System.Configuration;
using System.ServiceProcess;
using System.Threading;

namespace MonitorIntegracaoECommerce.Application
{
    public class Main : ServiceBase
    {
        #region Attributes
        /// <summary>
        /// One flag per worker. Each is ORed with _rodarTodasThreads in IniciarThreads, so the
        /// flags are read only once, when the threads are started. Because they are static, every
        /// Main instance shares them.
        /// </summary>
        static bool _rodarCategoria, _rodarDepartamento, _rodarMarca, _rodarProduto, _rodarEstoque, _rodarIntegracaoPedidos, _rodarIntegracaoSituacaoPedidos, _rodarIntegracaoEntregasErp, _rodarIntegracaoEntregasIntegrador;
        /// <summary>
        /// Unlike the other flags, this one is volatile. When true, it turns on every worker
        /// whatever that worker's own flag says.
        /// </summary>
        static volatile bool _rodarTodasThreads;

        private readonly ICategoriaService _categoriaService;
        private readonly IDepartamentoService _departamentoService;
        private readonly IMarcaService _marcaService;
        private readonly IProdutoService _produtoService;
        private readonly IEstoqueService _estoqueService;
        private readonly IPedidoService _pedidoService;
        private readonly ISituacaoPedidoService _situacaoPedidoService;
        private readonly IEntregasErpService _entregasErpService;
        private readonly IEntregasIntegradorService _entregasIntegradorService;
        private readonly IParametrizacaoService _muParametrizacaoService;
        private readonly IVerificarVersaoApiService _verificarVersaoApiService;
        private readonly ILogger _logger;
        /// <summary>
        /// Static manager thread. IniciarThreads creates it and ShutDown joins it, so ShutDown
        /// needs StartUp to have reached IniciarThreads first.
        /// </summary>
        static Thread _threadGerenciadora;
        private readonly string _versaoMonitor = "2.1.6 Api Ideris V3";
        private readonly string _dataVersao = "28/06/2024 00:00:00";
        /// <summary>
        /// Minimum MU API version passed to the version check in StartUp; if the API reports a
        /// lower version, the monitor does not start.
        /// </summary>
        private readonly string _versaoMinimaApiMU = "5.17.4";

        /// <summary>
        /// A single manager instance: the same object runs the workers through Executar and
        /// receives PararThreadsMonitor in ShutDown.
        /// </summary>
        private readonly GerenciadorThreads gerenciadorThreads;

        #endregion
        /// <summary>
        /// Receives the per-worker flags and the services the workers will run. The flags are
        /// copied into the static fields, with the test-mode filtering below.
        /// </summary>
        public Main(bool rodarBuscarCategorias
                  , bool rodarBuscarDepartamento
                  , bool rodarBuscarMarca
                  , bool rodarBuscarProduto
                  , bool rodarBuscarEstoque
                  , bool rodarIntegracaoPedidos
                  , bool rodarIntegracaoSituacaoPedidos
                  , bool rodarIntegracaoEntregasErp
                  , bool rodarIntegracaoEntregasIntegrador
                  , bool rodarTodasThreads
                  , ICategoriaService categoriaService
                  , IDepartamentoService departamentoService
                  , IMarcaService marcaService
                  , IProdutoService produtoService
                  , IEstoqueService estoqueService
                  , IPedidoService pedidoService
                  , IEntregasErpService entregasErpService
                  , IEntregasIntegradorService entregasIntegradorService
                  , ISituacaoPedidoService situacaoPedidoService
                  , IParametrizacaoService muParametrizacaoService
                  , ILogger logger
                  , IVerificarVersaoApiService verificarVersaoApiService
                  )
        {
            InitializeComponent();
            gerenciadorThreads = new GerenciadorThreads();

            _categoriaService = categoriaService;
            _departamentoService = departamentoService;
            _marcaService = marcaService;
            _produtoService = produtoService;
            _estoqueService = estoqueService;
            _pedidoService = pedidoService;
            _situacaoPedidoService = situacaoPedidoService;
            _entregasErpService = entregasErpService;
            _entregasIntegradorService = entregasIntegradorService;
            _logger = logger;
            _muParametrizacaoService = muParametrizacaoService;
            _verificarVersaoApiService = verificarVersaoApiService;

            // Test mode is on when the TesteImportacaoNumeroPedidoIderis setting holds any
            // non-empty text; a null or empty setting leaves it off.
            var ambienteTeste = !String.IsNullOrEmpty(ConfigurationManager.AppSettings["TesteImportacaoNumeroPedidoIderis"]);
            // The order-import flag is always taken from the argument, even in test mode.
            _rodarIntegracaoPedidos = rodarIntegracaoPedidos;
            // In test mode every other flag, including _rodarTodasThreads, keeps its current value
            // (false unless set earlier), so only order import can run.
            if (!ambienteTeste)
            {
                _rodarCategoria = rodarBuscarCategorias;
                _rodarDepartamento = rodarBuscarDepartamento;
                _rodarMarca = rodarBuscarMarca;
                _rodarProduto = rodarBuscarProduto;
                _rodarEstoque = rodarBuscarEstoque;
                _rodarIntegracaoSituacaoPedidos = rodarIntegracaoSituacaoPedidos;
                _rodarIntegracaoEntregasErp = rodarIntegracaoEntregasErp;
                _rodarIntegracaoEntregasIntegrador = rodarIntegracaoEntregasIntegrador;
                _rodarTodasThreads = rodarTodasThreads;
            }
        }

        /// <summary>
        /// Turns on every worker, except in test mode, where it only forces order import on and
        /// leaves the rest off. It has effect only if called before StartUp, because IniciarThreads
        /// reads the flags once.
        /// </summary>
        public void SetRodarTodasThreads()
        {
            var ambienteTeste = !String.IsNullOrEmpty(ConfigurationManager.AppSettings["TesteImportacaoNumeroPedidoIderis"]);
            if (ambienteTeste)
            {
                _rodarIntegracaoPedidos = true;
                return;
            }
            _rodarTodasThreads = true;
        }

        /// <summary>
        /// StartUp runs first; if it throws, the exception leaves OnStart before base.OnStart is
        /// reached.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            StartUp();
            base.OnStart(args);
        }

        public void StartUp()
        {
            // This setting is required: a null, empty or whitespace-only value aborts startup with
            // an exception before anything else runs.
            var oidIntegrador = ConfigurationManager.AppSettings["OidIntegradorIderis"];
            if (string.IsNullOrWhiteSpace(oidIntegrador))
            {
                var mensagemErroOidIntegrador = "Parâmetro 'OidIntegradorIderis' de inicialização do monitor não definido. O monitor não poderá ser iniciado.";
                _logger.Information(mensagemErroOidIntegrador);
                _logger.Error(mensagemErroOidIntegrador);
                throw new Exception(mensagemErroOidIntegrador);
            }

            _logger.Information($"");
            _logger.Information($"MonitorIntegracaoECommerce iniciado.");
            _logger.Information($"");
            _logger.Information($"#### - Versão Monitor: {_versaoMonitor} - ####");
            _logger.Information($"");
            _logger.Information($"#### - Data Versão: {_dataVersao} - ####");
            _logger.Information($"");
            _logger.Information($"#### - Versão Mínima API MU: {_versaoMinimaApiMU} - ####");
            _logger.Information($"");
            _logger.Information($"ApiMU: {ConfigurationManager.AppSettings["apiMU"]}");
            _logger.Information($"Login ApiMU: {ConfigurationManager.AppSettings["loginApiMU"]}");
            _logger.Information($"Caminho dos LOGs do monitor: {ConfigurationManager.AppSettings["logsPath"]}");
            _logger.Information($"Caminho do XML de configuração (MonitorIntegracaoECommerce.xml): {ConfigurationManager.AppSettings["xmlFolderPath"]}");
            _logger.Information($"defaultTime: {ConfigurationManager.AppSettings["defaultTime"]}");
            _logger.Information($"pageSize: {ConfigurationManager.AppSettings["pageSize"]}");
            _logger.Information($"defaultCulture: {ConfigurationManager.AppSettings["defaultCulture"]}");
            _logger.Information($"");
            _logger.Information($"OidIntegradorIderis: {oidIntegrador}");
            _logger.Information($"");
            _logger.Information($"Verificando e configurando arquivo XML do monitor.");
            XmlMonitorIntegracaoECommerce.SetLogger(_logger);
            XmlMonitorIntegracaoECommerce.Check();
            _logger.Information($"Arquivo XML verificado configurado com sucesso.");
            _logger.Information($"");
            _logger.Information($"");

            // Throws when the MU API cannot be read or reports a version below _versaoMinimaApiMU.
            // The exception ends StartUp here, so no dictionaries are built and no threads start.
            _verificarVersaoApiService.Executar(_logger, _versaoMinimaApiMU);
            // Both parameter dictionaries are built here, before IniciarThreads, so they exist
            // before any worker runs.
            _muParametrizacaoService.GerarDicionarioDeParametros();
            _muParametrizacaoService.GerarDicionarioStatusIntegradorIderis();

            _logger.Information("Iniciando Threads do Monitor.");
            _logger.Information($"");
            _logger.Information($"");

            IniciarThreads();
        }

        private void IniciarThreads()
        {
            // Each worker runs when its own flag or _rodarTodasThreads is true; for example,
            // _rodarMarca false with _rodarTodasThreads true still sets ExecutarMarcaService. The
            // values are fixed into this object, so later flag changes do not reach the running
            // threads.
            var input = new GerenciadorThreadsInput
            {
                CategoriaService = _categoriaService,
                ExecutarCategoriaService = _rodarCategoria || _rodarTodasThreads,
                DepartamentoService = _departamentoService,
                ExecutarDepartamentoService = _rodarDepartamento || _rodarTodasThreads,
                MarcaService = _marcaService,
                ExecutarMarcaService = _rodarMarca || _rodarTodasThreads,
                EntregasErpService = _entregasErpService,
                ExecutarEntregasErpService = _rodarIntegracaoEntregasErp || _rodarTodasThreads,
                EntregasIntegradorService = _entregasIntegradorService,
                ExecutarEntregasIntegradorService = _rodarIntegracaoEntregasIntegrador || _rodarTodasThreads,
                EstoqueService = _estoqueService,
                ExecutarEstoqueService = _rodarEstoque || _rodarTodasThreads,
                PedidoService = _pedidoService,
                ExecutarPedidoService = _rodarIntegracaoPedidos || _rodarTodasThreads,
                ProdutoService = _produtoService,
                ExecutarProdutoService = _rodarProduto || _rodarTodasThreads,
                SituacaoPedidoService = _situacaoPedidoService,
                ExecutarSituacaoPedidoService = _rodarIntegracaoSituacaoPedidos || _rodarTodasThreads
            };

            // The manager runs on its own thread, so StartUp, and with it OnStart, returns instead
            // of waiting for Executar.
            _threadGerenciadora = new Thread(() => gerenciadorThreads.Executar(input));
            _threadGerenciadora.Start();
        }

        protected override void OnStop()
        {
            ShutDown();
            base.OnStop();
        }

        /// <summary>
        /// Requests the stop first and then joins, so the call returns only after the manager
        /// thread has finished Executar. Joining without the stop request would wait for Executar
        /// to end on its own.
        /// </summary>
        public void ShutDown()
        {
            gerenciadorThreads.PararThreadsMonitor();
            _threadGerenciadora.Join();
        }

        #region Serviço
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Standard designer disposal: releases the component container when disposing, then lets
        /// the base class finish.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ServiceName = "Service1";
        }

        #endregion
        #endregion
    }
}
