/*
 * Token contract: access token text, token type and an integer ExpiresIn.
 */
namespace ralmeVio.Web
{
    public interface IToken
    {
        string AccessToken { get; set; }           
        string TokenType { get; set; }
        int ExpiresIn { get; set; }
    }
}
