/*
 * Short integration operation codes, each with a fixed integer value.
 */
namespace MonitorIntegracaoECommerce.Enums
{
    public enum OperacaoIntegracaoECommerce : int
    {
        A = 0,
        FAT = 1,
        VAL = 2,
        ENT = 3,
        EXP = 4,
        CON = 5,
        IMP = 6,
        I = 7,
        E = 8,
        CAN = 9
    }
}
