namespace Skeleton.Mobile.Framework.Tools.Guid
{
    public static class TokenExtensions
    {
        private const int VisibleChars = 4;

        /// <summary>
        /// Hides all but the last few characters of a token, so it can be written to a log.
        /// </summary>
        public static string GetMaskedToken(this string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return token;
            }

            if (token.Length <= VisibleChars)
            {
                return new string('*', token.Length);
            }

            return new string('*', token.Length - VisibleChars) + token.Substring(token.Length - VisibleChars);
        }
    }
}
