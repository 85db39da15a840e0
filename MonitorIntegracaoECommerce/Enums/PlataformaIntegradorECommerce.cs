/*
 * Integration platforms, each tied to a fixed integer; the OnFinalizar events carry this type.
 */
namespace MonitorIntegracaoECommerce.Enums
{
    public enum PlataformaIntegradorECommerce : int
    {
        CiaShop = 38730,
        Ideris = 39598,
        SkyHub = 38731,
        TrayCorp = 39215,
        TrayVarejo = 39338,
        VTEX = 38729,
    }
}
