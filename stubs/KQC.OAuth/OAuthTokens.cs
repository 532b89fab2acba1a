// Stand-in for KQC.OAuth.OAuthTokens of the KQC.OAuth sign-in library (third-party, not available):
// the tokens a finished sign-in hands back.
using System;

namespace KQC.OAuth
{
    public class OAuthTokens
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTimeOffset ExpiryTime { get; set; }
    }
}
