/*
 * Wraps the token string returned from authentication in a response object.
 */
namespace ZENREVEX.Server.Entities.Authentication
{
    public class AuthenticateResult
    {
        public string Token { get; set; }
        
        /// <summary>
        /// Factory that copies the given token as is, so null or empty passes through unchecked.
        /// </summary>
        public static AuthenticateResult Create(string token)
        {
            return new AuthenticateResult { Token = token }; 
        }
    }
}
