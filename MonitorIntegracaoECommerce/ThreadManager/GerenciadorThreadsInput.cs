/*
 * Carries, for each of nine integrations, the service to run and a flag saying whether
 * GerenciadorThreads should schedule it.
 */
using MonitorIntegracaoECommerce.Business.Interfaces;

namespace MonitorIntegracaoECommerce.ThreadManager
{
    public class GerenciadorThreadsInput
    {
        public ICategoriaService CategoriaService { get; set; }
        /// <summary>
        /// Each flag gates both the event subscription in ConfigurarThreads and the scheduling in
        /// Executar; the service beside it is used only when the flag is true.
        /// </summary>
        public bool ExecutarCategoriaService { get; set; }
        public IDepartamentoService DepartamentoService { get; set; }
        public bool ExecutarDepartamentoService { get; set; }
        public IMarcaService MarcaService { get; set; }
        public bool ExecutarMarcaService { get; set; }
        public IEntregasErpService EntregasErpService { get; set; }
        public bool ExecutarEntregasErpService { get; set; }
        public IEntregasIntegradorService EntregasIntegradorService { get; set; }
        public bool ExecutarEntregasIntegradorService { get; set; }
        public IEstoqueService EstoqueService { get; set; }
        public bool ExecutarEstoqueService { get; set; }
        public IPedidoService PedidoService { get; set; }
        public bool ExecutarPedidoService { get; set; }
        public IProdutoService ProdutoService { get; set; }
        public bool ExecutarProdutoService { get; set; }
        public ISituacaoPedidoService SituacaoPedidoService { get; set; }
        public bool ExecutarSituacaoPedidoService { get; set; }
    }
}
