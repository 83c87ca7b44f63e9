// Stands in for the festival's sign-in service (an OpenID Connect realm): its sign-in page sends the app back to
// the redirect address with a code for the account the server was started to sign in as (no identity check of its
// own), its logout page sends it back, and its token endpoint exchanges a code, or a token that the host's Apple
// stand-in handed to the app, for tokens of that account.
namespace Fenrilor.Server
{
    public static class SignInApi
    {
        public static void Map(WebApplication app, FestivalData data)
        {
            const string OpenIdConnect = "/auth/realms/{realm}/protocol/openid-connect/";

            app.MapGet(OpenIdConnect + "auth", (string redirect_uri, string response_type, string state) =>
            {
                if (string.IsNullOrEmpty(redirect_uri) || response_type != "code")
                {
                    return Results.BadRequest("Invalid redirect_uri or response_type.");
                }
                string query = "code=" + data.NewCode(data.SignInAs) + (state == null ? string.Empty : "&state=" + Uri.EscapeDataString(state));
                return Results.Redirect(redirect_uri + (redirect_uri.Contains('?') ? "&" : "?") + query);
            });

            app.MapGet(OpenIdConnect + "logout", (string redirect_uri) =>
                string.IsNullOrEmpty(redirect_uri) ? Results.Text("You are signed out.") : Results.Redirect(redirect_uri));

            app.MapPost(OpenIdConnect + "token", (HttpRequest request) =>
            {
                if (!request.HasFormContentType)
                {
                    return Results.Json(new { error = "invalid_request" }, statusCode: 400);
                }
                IFormCollection form = request.Form;
                if (form["grant_type"] != "authorization_code")
                {
                    return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);
                }
                string code = form["code"];
                if (string.IsNullOrEmpty(code))
                {
                    return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
                }
                User user = data.TakeCode(code) ?? data.SignInAs;
                return Results.Json(new
                {
                    access_token = data.AccessToken(user),
                    expires_in = 300,
                    refresh_expires_in = 1800,
                    refresh_token = data.Token("rt", user.Login),
                    token_type = "Bearer",
                    id_token = data.IdToken(user),
                    notbeforepolicy = 0,
                    session_state = Guid.NewGuid().ToString(),
                    scope = "openid email"
                });
            });
        }
    }
}
