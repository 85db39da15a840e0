/*
 * Thrown by JsonHttpClient for HTTP 400 replies. Its message is text taken from the response body.
 */
using System;

namespace MonitorIntegracaoECommerce.Helpers
{
    public class BadRequestException : Exception
    {
        public BadRequestException(string message) : base(message)
        { }

        public BadRequestException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
