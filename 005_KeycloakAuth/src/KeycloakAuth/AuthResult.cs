using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Text;

namespace KeycloakAuth
{
    /// <summary>
    /// Ответ сервера аутентификации на запрос токена (OpenID Connect token endpoint)
    /// </summary>
    public class AuthResult
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// Срок действия AccessToken, секунд
        /// </summary>
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        /// <summary>
        /// Срок действия RefreshToken, секунд: по его истечении сессия завершается
        /// </summary>
        [JsonProperty("refresh_expires_in")]
        public int RefreshExpiresIn { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        /// <summary>
        /// Время получения ответа
        /// </summary>
        [JsonIgnore]
        public DateTime ReceivedOn { get; } = DateTime.Now;

        /// <summary>
        /// Время завершения сессии
        /// </summary>
        [JsonIgnore]
        public DateTime SessionEndTime { get { return ReceivedOn.AddSeconds(RefreshExpiresIn); } }

        [JsonIgnore]
        public bool IsSessionExpired { get; set; }

        public string GetUserEmail()
        {
            return (string)GetAccessTokenClaims()["email"];
        }

        /// <summary>
        /// Идентификатор пользователя (claim sub)
        /// </summary>
        public Guid GetUserId()
        {
            return Guid.Parse((string)GetAccessTokenClaims()["sub"]);
        }

        /// <summary>
        /// Claims of the JWT access token: its second part, base64url-encoded JSON.
        /// </summary>
        private JObject GetAccessTokenClaims()
        {
            string payload = AccessToken.Split('.')[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            return JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
        }
    }
}
