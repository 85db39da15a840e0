/*
 * Holds an access token in URL-encoded form, the local time it was last set, and optional error
 * details. It also checks whether a given JWT string parses and stays valid for more than one more
 * hour.
 */
using System;

using System.Net;

#nullable enable
namespace MonitorIntegracaoECommerce.Infrastructure
{
    public class TokenDto
    {
        private string _token;
        public string Token
        {
            get
            { return _token;  }
            set
            {
                // The stored value is already URL-encoded, so the getter returns the encoded form.
                // Each assignment also refreshes UltimaExecucao with the local time.
                _token = WebUtility.UrlEncode(value);
                UltimaExecucao = DateTime.Now;
            }
        }
        /// <summary>
        /// Checks its argument, not the Token property.
        /// </summary>
        public bool IsValid(string token)
        {
            System.IdentityModel.Tokens.Jwt.JwtSecurityToken handle;
            try
            {
                handle = new System.IdentityModel.Tokens.Jwt.JwtSecurityToken(token);
            }
            catch (Exception)
            {
                // Any string that cannot be parsed as a JWT is reported as invalid.
                return false;
            }
            // ValidTo is in UTC, so it is compared with UtcNow. A token expiring within the next
            // hour, e.g. 59 minutes from now, is already rejected.
            if (handle.ValidTo <= DateTime.UtcNow.AddHours(1))
            {
                return false;
            }
            return true;
        }
        public DateTime? UltimaExecucao { get; set; }
        public string? Error { get; set; }
        public string? ErrorType { get; set; }
        public string? SubType { get; set; }
    }
}
