/*
 * Result of ObterMetodoMapeamentoDocumentoECommerce. The two flags are independent, so nothing
 * here stops both being true or both being false.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class MetodoMapeamentoDocumentoDto
    {
        public bool UtilizarPlanoPagamento { get; set; }
        public bool UtilizarFormaPagamento { get; set; }
    }
}
