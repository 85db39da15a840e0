/*
 * Kinds of objects exchanged in e-commerce integration, with explicit integer values;
 * IParametrizacaoService takes one when looking up or checking duplicate parameters.
 */
namespace MonitorIntegracaoECommerce.Enums
{
    public enum ObjetoIntegracaoECommerce : int
    {
        CONSULTA_LISTA_PEDIDOS = 0,
        ENTREGAPEDIDO = 1,
        ESTOQUE = 2,
        PEDIDOSITE = 3,
        PRECO_PRODUTO = 4,
        PRECO_SKU = 5,
        PRODUTO = 6,
        SKU = 7,
        STATUSPEDIDO = 8,
        PARAMETRO = 9,
        TABELA_PRECO = 10,
        VARIACAO_PRINCIPAL = 11,
        MARCA = 12,
        CATEGORIA = 13,
        SUBCATEGORIA = 14,
        DEPARTAMENTO = 15
    }
}
