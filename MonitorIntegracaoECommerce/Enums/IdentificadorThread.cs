/*
 * Numbers the monitor's worker threads and jobs with explicit values, so inserting or reordering
 * members does not change existing numbers.
 */
namespace MonitorIntegracaoECommerce.Enums
{
    public enum IdentificadorThread
    {
        BuscarAtualizacaoVariacao = 0,
        BuscarCategorias = 1,
        BuscarSubCategorias = 2,
        BuscarDepartamentos = 3,
        BuscarMarcas = 4,
        BuscarProdutos = 5,
        Estoque = 6,
        EntregasConfirmadasExpedicao = 7,
        EntregasConfirmadasIntegrador = 8,
        Pedidos = 9,
        VerificarProtocolo = 10,
        SituacaoPedidos = 11,
    }
}
