// Stands in for the festival's sign-in service (an OpenID Connect realm): its sign-in page is a page of links, one
// that sends the app back to the redirect address with a code for the account the server was started to sign in as
// (no identity check of its own) and the Facebook and Google sign-ins, whose addresses the app takes to its own
// sign-in; its logout page sends the app back, and its token endpoint exchanges a code, or a token that the host's
// Apple stand-in handed to the app, for tokens of that account.
using System.Net;

namespace Fenrilor.Server
{
    public static class SignInApi
    {
        /// <summary>
        /// The sign-in page: a link to signedIn, which signs in as user, then Facebook's and Google's sign-ins.
        /// </summary>
        public static IResult Page(User user, string signedIn)
        {
            string Link(string href, string text) => $"<p><a href=\"{WebUtility.HtmlEncode(href)}\">{WebUtility.HtmlEncode(text)}</a></p>";
            return Results.Content("<html><head><title>Sign in</title></head><body><h1>Sign in to the festival</h1>"
                + Link(signedIn, "Sign in as " + user.Login)
                + Link("https://www.facebook.com/dialog/oauth", "Sign in with Facebook")
                + Link("https://accounts.google.com/o/oauth2/auth", "Sign in with Google")
                + "</body></html>", "text/html; charset=utf-8");
        }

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
                return Page(data.SignInAs, redirect_uri + (redirect_uri.Contains('?') ? "&" : "?") + query);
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
