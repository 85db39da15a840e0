/*
 * Integration kinds from 0 to 15, covering catalog, stock, delivery, order, price, invoice and log
 * jobs. The values are explicit, so new members need new numbers.
 */
namespace MonitorIntegracaoECommerce.Enums
{
    public enum TipoIntegracao : int
    {
        Categoria = 0,
        Departamento = 1,
        Estoque = 2,
        EntregasConfirmadasExpedicao = 3,
        EntregasConfirmadasIntegrador = 4,
        BuscarAtualizacaoVariacaoIntegrador = 5,
        Pedido = 6,
        SituacaoPedido = 7,
        Preco = 8,
        Produto = 9,
        Marca = 10,
        NotaFiscal = 11,
        SubCategoria = 12,
        VerificarProtocoloProduto = 13,
        MuLogErroSite = 14,
        MuLogIntegracaoSite = 15
    }
}
