// Stand-in for KQC.OAuth.Enums.OAuthType of the KQC.OAuth sign-in library (third-party, not available):
// the account provider to sign in with.
namespace KQC.OAuth.Enums
{
    public enum OAuthType
    {
        Google,
        Gmail,
        Microsoft,
        Outlook
    }
}
