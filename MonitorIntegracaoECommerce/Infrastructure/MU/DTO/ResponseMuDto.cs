/*
 * Wraps a payload of type T with a HasError flag, an Error carrying only a user message, and
 * strings describing the call made and its JSON.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class ResponseMuDto<T>
    {
        public bool HasError { get; set; }
        public Error Error { get; set; }
        public T Data { get; set; }

        public string StringChamadaApi { get; set; }
        public string JsonRetornoApi { get; set; }
        public string Json { get; set; }
    }

    public class Error
    {
        public string UserMessage { get; set; }
    }
}
