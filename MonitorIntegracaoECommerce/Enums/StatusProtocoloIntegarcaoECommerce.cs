/*
 * Protocol states as integers: pending 0, finished 1, failed 2.
 */
namespace MonitorIntegracaoECommerce.Enums
{
    public enum StatusProtocoloIntegarcaoECommerce : int
    {
        PENDENTE = 0,
        FINALIZADO = 1,
        FALHA = 2
    }
}
