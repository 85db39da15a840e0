/*
 * Sale states with fixed integer values from 0 to 11, so each can be stored or compared as a
 * number.
 */
namespace MonitorIntegracaoECommerce.Enums
{
    public enum SituacaoVenda : int
    {
        AguardandoLiberacao = 0,
        AguardandoFaturamento = 1,
        Faturado = 2,
        Cancelado = 3,
        NaoAprovado = 4,
        Pendente = 5,
        ApenasOrcandoNaoFazReservaEstoque = 6,
        AguardandoTransferencia = 7,
        FaturadoParcialmente = 8,
        ConfirmacaoMontagemOrcamentoInterno = 9,
        OrcamentoAguardandoProducao = 10,
        OrcamentoEmProducao = 11
    }
}
