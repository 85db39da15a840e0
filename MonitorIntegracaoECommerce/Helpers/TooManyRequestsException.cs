/*
 * Thrown by JsonHttpClient when a response has HTTP status 429.
 */
using System;

namespace MonitorIntegracaoECommerce.Helpers
{
    public class TooManyRequestsException : Exception
    {
        public TooManyRequestsException(string message) : base(message)
        { }
    }
}
