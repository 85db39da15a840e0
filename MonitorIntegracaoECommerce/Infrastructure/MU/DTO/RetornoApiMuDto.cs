/*
 * Wraps a single string property, dado, named in lowercase.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class RetornoApiMuDto
    {
        public string dado { get; set; }
    }
}
