/*
 * Outcome of an operation: 0 for success, 1 for error.
 */
namespace MonitorIntegracaoECommerce.Enums
{
    public enum StatusOperacao : int
    {
        SUCESSO = 0,
        ERRO = 1
    }
}
