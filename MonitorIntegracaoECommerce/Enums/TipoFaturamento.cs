/*
 * Billing type: transfer as 0, direct to customer as 1.
 */
namespace MonitorIntegracaoECommerce.Enums
{
    public enum TipoFaturamento : int
    {
        Transferencia = 0,
        DiretoCliente = 1
    }
}
