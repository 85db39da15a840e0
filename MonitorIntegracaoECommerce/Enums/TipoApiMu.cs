/*
 * Which MU API flavour is in use: REST as 0, Enterprise as 1.
 */
namespace MonitorIntegracaoECommerce.Enums
{
    public enum TipoApiMu : int
    {
        ApiRest = 0,
        ApiEnterprise = 1,
    }
}
