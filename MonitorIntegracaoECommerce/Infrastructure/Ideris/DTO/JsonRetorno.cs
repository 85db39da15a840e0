/*
 * Holder that Deserializar fills with the raw response body when it is passed to GetAsync.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class JsonRetorno
    {
        public string Json { get; set; }
    }
}
