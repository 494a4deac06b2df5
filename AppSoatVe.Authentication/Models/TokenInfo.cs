/*
 * Holds the OpenID Connect token endpoint's JSON reply and the refresh-token request body;
 * property names follow the wire names, so only not-before-policy needs explicit mapping.
 */
using Newtonsoft.Json;
namespace AppSoatVe.Authentication.Models
{
    public class TokenInfo
    {
        public string error { get; set; }

        public string error_description { get; set; }

        public string access_token { get; set; }

        public int expires_in { get; set; }

        public int refresh_expires_in { get; set; }

        public string refresh_token { get; set; }

        public string token_type { get; set; }
        public string session_state { get; set; }

        public string scope { get; set; }

        /// <summary>
        /// The hyphenated JSON name is not a valid C# identifier, so it is mapped by attribute.
        /// </summary>
        [JsonProperty("not-before-policy")]
        public int not_before_policy { get; set; }
    }

    public class TokenRequest
    {
        public string client_id { get; set; }

        public string client_secret { get; set; }

        public string refresh_token { get; set; }
        public string grant_type { get; set; }
    }
}
