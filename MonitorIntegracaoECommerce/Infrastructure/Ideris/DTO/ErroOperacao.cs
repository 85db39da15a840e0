/*
 * Holds a single error message text.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class ErroOperacao
    {
        public string Mensagem { get; set; }
    }
}
