// Stand-in server: the Keycloak-style sign-in the program's LoginForm and RestUtils use. Pages in
// English as the form reads them; a one-time code (written to the log) after the password; a
// password change when the user must make one; JWT access tokens (HS256) carrying sub and email.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace StandIn;

public static class SignIn
{
    private class LoginSession
    {
        public string Id;
        public string ClientId;
        public string RedirectUri;
        public User User;
        public string Code;
    }

    private static readonly Dictionary<string, LoginSession> Sessions = new();
    private static readonly Dictionary<string, (Guid UserId, string RedirectUri, DateTime Expires)> AuthCodes = new();
    private static readonly Dictionary<string, (Guid UserId, DateTime Expires)> RefreshTokens = new();
    private static readonly byte[] SigningKey = RandomNumberGenerator.GetBytes(32);
    private static Store _store;

    public static void Map(WebApplication app, Store store, ILogger log)
    {
        _store = store;
        int accessSeconds = int.Parse(app.Configuration["AccessTokenSeconds"] ?? "300");
        int refreshSeconds = int.Parse(app.Configuration["RefreshTokenSeconds"] ?? "1800");

        app.MapGet("/realms/{realm}/protocol/openid-connect/auth", (HttpContext ctx, string realm) =>
        {
            // The client_id and redirect_uri are taken as given, and response_type and scope are
            // ignored. A real OpenID Connect server checks these and rejects unknown clients and
            // unregistered redirect URIs.
            var session = new LoginSession { Id = NewId(), ClientId = ctx.Request.Query["client_id"], RedirectUri = ctx.Request.Query["redirect_uri"] };
            lock (Sessions) Sessions[session.Id] = session;
            ctx.Response.Cookies.Append("AUTH_SESSION_ID", session.Id, new CookieOptions { Path = $"/realms/{realm}/" });
            return LoginPage(ctx, realm, session, null);
        });

        app.MapPost("/realms/{realm}/login-actions/authenticate", async (HttpContext ctx, string realm) =>
        {
            var form = await ctx.Request.ReadFormAsync();
            LoginSession session = FindSession(ctx);
            if (session == null)
                return Page("Page has expired", "<p>Page has expired</p>");

            if (ctx.Request.Query["execution"] == "login")
            {
                User user = store.State.Users.FirstOrDefault(u => string.Equals(u.Username, form["username"], StringComparison.OrdinalIgnoreCase)
                                                               || string.Equals(u.Email, form["username"], StringComparison.OrdinalIgnoreCase));
                if (user == null || user.Password != form["password"])
                    return LoginPage(ctx, realm, session, "Invalid username or password.");
                if (user.Disabled)
                    return LoginPage(ctx, realm, session, "Account is disabled, contact your administrator.");
                session.User = user;
                return OtpPage(ctx, realm, session, null, log);
            }

            if (session.User == null)
                return LoginPage(ctx, realm, session, null);
            if (form["resend"] == "resendCode")
                return OtpPage(ctx, realm, session, null, log);
            if (form["emailCode"] != session.Code)
                return OtpPage(ctx, realm, session, "Invalid access code.", null);
            session.Code = null;
            if (session.User.MustChangePassword)
                return Results.Redirect($"{BaseUrl(ctx)}/realms/{realm}/login-actions/required-action?execution=UPDATE_PASSWORD&session_code={session.Id}");
            return SuccessRedirect(session);
        });

        app.MapGet("/realms/{realm}/login-actions/required-action", (HttpContext ctx, string realm) =>
        {
            LoginSession session = FindSession(ctx);
            return session?.User == null ? Page("Page has expired", "<p>Page has expired</p>") : UpdatePasswordPage(ctx, realm, session, null);
        });

        app.MapPost("/realms/{realm}/login-actions/required-action", async (HttpContext ctx, string realm) =>
        {
            var form = await ctx.Request.ReadFormAsync();
            LoginSession session = FindSession(ctx);
            if (session?.User == null || !session.User.MustChangePassword)
                return Page("Page has expired", "<p>Page has expired</p>");
            string newPassword = form["password-new"];
            if (string.IsNullOrEmpty(newPassword))
                return UpdatePasswordPage(ctx, realm, session, "Please specify password.");
            if (newPassword != form["password-confirm"])
                return UpdatePasswordPage(ctx, realm, session, "Passwords don't match.");
            if (newPassword == session.User.Password)
                return UpdatePasswordPage(ctx, realm, session, "Invalid password: must not be equal to any of last 1 passwords.");
            session.User.Password = newPassword;
            session.User.MustChangePassword = false;
            store.Save();
            log.LogInformation("Password of {User} changed", session.User.Username);
            return SuccessRedirect(session);
        });

        app.MapGet("/success", () => Page("Signed in", "<p>You are signed in. You may close this page.</p>"));

        app.MapPost("/realms/{realm}/protocol/openid-connect/token", async (HttpContext ctx) =>
        {
            var form = await ctx.Request.ReadFormAsync();
            Guid userId;
            if (form["grant_type"] == "authorization_code")
            {
                lock (AuthCodes)
                {
                    // The client is never checked here: the stub ignores client_id and any client
                    // credentials when a code is redeemed. OAuth 2.0 binds an authorization code
                    // to the client it was issued to and requires that client on redemption.
                    if (!AuthCodes.Remove(form["code"], out var code) || code.Expires < DateTime.UtcNow || code.RedirectUri != form["redirect_uri"])
                        return InvalidGrant("Code not valid");
                    userId = code.UserId;
                }
            }
            else if (form["grant_type"] == "refresh_token")
            {
                lock (RefreshTokens)
                {
                    // A refresh token is accepted from any caller, with no client_id or client
                    // authentication checked. OAuth 2.0 binds refresh tokens to the client they
                    // were issued to.
                    if (!RefreshTokens.Remove(form["refresh_token"], out var token) || token.Expires < DateTime.UtcNow)
                        return InvalidGrant("Token is not active");
                    userId = token.UserId;
                }
            }
            else
                return InvalidGrant("Unsupported grant_type");

            User user = store.State.Users.First(u => u.Id == userId);
            string refreshToken = NewId();
            lock (RefreshTokens) RefreshTokens[refreshToken] = (userId, DateTime.UtcNow.AddSeconds(refreshSeconds));
            long exp = DateTimeOffset.UtcNow.AddSeconds(accessSeconds).ToUnixTimeSeconds();
            // The response has only an access token and a refresh token. There is no id_token, and
            // the access token has no iss, aud or iat. An OpenID Connect token response to a
            // request with the openid scope includes a signed id_token.
            string accessToken = Jwt(new Dictionary<string, object> { ["sub"] = user.Id.ToString(), ["email"] = user.Email, ["preferred_username"] = user.Username, ["exp"] = exp });
            // The program recognises success by a body that starts with {"access_token":
            return Results.Text("{\"access_token\":" + JsonSerializer.Serialize(accessToken) + ",\"expires_in\":" + accessSeconds
                + ",\"refresh_expires_in\":" + refreshSeconds + ",\"refresh_token\":" + JsonSerializer.Serialize(refreshToken)
                + ",\"token_type\":\"Bearer\"}", "application/json");
        });
    }

    /// <summary>
    /// The user whose valid, unexpired access token is in the Authorization header, or null.
    /// </summary>
    public static User Authenticate(HttpContext ctx)
    {
        string header = ctx.Request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            return null;
        string[] parts = header.Substring(7).Trim().Split('.');
        if (parts.Length != 3)
            return null;
        byte[] signature = HMACSHA256.HashData(SigningKey, Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]));
        try
        {
            if (!CryptographicOperations.FixedTimeEquals(signature, FromBase64Url(parts[2])))
                return null;
        }
        catch (FormatException)
        {
            return null;
        }
        using var claims = JsonDocument.Parse(FromBase64Url(parts[1]));
        if (claims.RootElement.GetProperty("exp").GetInt64() < DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            return null;
        Guid userId = Guid.Parse(claims.RootElement.GetProperty("sub").GetString());
        return _store.State.Users.FirstOrDefault(u => u.Id == userId);
    }

    private static LoginSession FindSession(HttpContext ctx)
    {
        string id = ctx.Request.Query["session_code"];
        lock (Sessions)
            return id != null && Sessions.TryGetValue(id, out var session) && ctx.Request.Cookies["AUTH_SESSION_ID"] == id ? session : null;
    }

    private static IResult SuccessRedirect(LoginSession session)
    {
        string code = NewId();
        lock (AuthCodes) AuthCodes[code] = (session.User.Id, session.RedirectUri, DateTime.UtcNow.AddMinutes(1));
        lock (Sessions) Sessions.Remove(session.Id);
        // The state parameter always comes back empty, and no nonce is kept. OAuth 2.0 requires
        // the authorization response to return the exact state value the client sent.
        return Results.Redirect($"{session.RedirectUri}#state=&session_state={session.Id}&code={code}");
    }

    private static IResult LoginPage(HttpContext ctx, string realm, LoginSession session, string error)
    {
        string action = $"{BaseUrl(ctx)}/realms/{realm}/login-actions/authenticate?session_code={session.Id}&execution=login&client_id={Uri.EscapeDataString(session.ClientId ?? "")}";
        return Page("Sign in", (error == null ? "" : $"<span class=\"kc-feedback-text\">{WebUtility.HtmlEncode(error)}</span>")
            + $"<form id=\"kc-form-login\" action=\"{WebUtility.HtmlEncode(action)}\" method=\"post\">"
            + "<input name=\"username\"/><input name=\"password\" type=\"password\"/><input type=\"hidden\" name=\"credentialId\"/><input type=\"submit\" value=\"Sign In\"/></form>");
    }

    private static IResult OtpPage(HttpContext ctx, string realm, LoginSession session, string error, ILogger log)
    {
        if (log != null)
        {
            session.Code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            log.LogInformation("One-time code for {User} <{Email}>: {Code}", session.User.Username, session.User.Email, session.Code);
        }
        string action = $"{BaseUrl(ctx)}/realms/{realm}/login-actions/authenticate?session_code={session.Id}&execution=email-otp";
        return Page("Enter access code", (error == null ? "" : $"<span class=\"kc-feedback-text\">{WebUtility.HtmlEncode(error)}</span>")
            + $"<form id=\"kc-otp-login-form\" action=\"{WebUtility.HtmlEncode(action)}\" method=\"post\">"
            + "<label for=\"emailCode\">Enter access code(EMAIL)</label><input name=\"emailCode\"/>"
            + "<input type=\"submit\" value=\"Submit\"/><button name=\"resend\" value=\"resendCode\">Resend code</button></form>");
    }

    private static IResult UpdatePasswordPage(HttpContext ctx, string realm, LoginSession session, string error)
    {
        string action = $"{BaseUrl(ctx)}/realms/{realm}/login-actions/required-action?execution=UPDATE_PASSWORD&session_code={session.Id}";
        return Page("Update password", (error == null ? "" : $"<span class=\"kc-feedback-text\">{WebUtility.HtmlEncode(error)}</span>")
            + $"<form id=\"kc-passwd-update-form\" action=\"{WebUtility.HtmlEncode(action)}\" method=\"post\">"
            + "<input name=\"username\" type=\"hidden\"/><input name=\"password-new\" type=\"password\"/><input name=\"password-confirm\" type=\"password\"/>"
            + "<input type=\"submit\" value=\"Submit\"/></form>");
    }

    private static IResult Page(string title, string body)
    {
        return Results.Content($"<!DOCTYPE html><html><head><title>{title}</title></head><body><h1>{title}</h1>{body}</body></html>", "text/html; charset=utf-8");
    }

    private static IResult InvalidGrant(string description)
    {
        return Results.Json(new Dictionary<string, string> { ["error"] = "invalid_grant", ["error_description"] = description }, statusCode: 400);
    }

    private static string BaseUrl(HttpContext ctx) => $"{ctx.Request.Scheme}://{ctx.Request.Host}";

    private static string NewId() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

    private static string Jwt(Dictionary<string, object> claims)
    {
        string head = ToBase64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
        string body = ToBase64Url(JsonSerializer.SerializeToUtf8Bytes(claims));
        return head + "." + body + "." + ToBase64Url(HMACSHA256.HashData(SigningKey, Encoding.ASCII.GetBytes(head + "." + body)));
    }

    private static string ToBase64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    private static byte[] FromBase64Url(string text)
    {
        string s = text.Replace('-', '+').Replace('_', '/');
        return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
    }
}
