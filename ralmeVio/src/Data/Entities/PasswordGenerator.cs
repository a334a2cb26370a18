using System.Security.Cryptography;
using System.Text;
using ralmeVio.Web;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// Makes the passwords of new buyer accounts.
    /// </summary>
    public static class PasswordGenerator
    {
        const int DefaultLength = 8;

        /// <summary>
        /// A password of that many letters and digits.
        /// </summary>
        public static string Generate(int length)
        {
            return Generate(length, PasswordCharacterType.LCase | PasswordCharacterType.UCase | PasswordCharacterType.Numeric);
        }

        /// <summary>
        /// A password of the default length made only of the given kinds of characters.
        /// </summary>
        public static string Generate(PasswordCharacterType types)
        {
            return Generate(DefaultLength, types);
        }

        static string Generate(int length, PasswordCharacterType types)
        {
            var characters = new StringBuilder();
            if ((types & PasswordCharacterType.LCase) != 0) characters.Append("abcdefghijkmnopqrstuvwxyz");
            if ((types & PasswordCharacterType.UCase) != 0) characters.Append("ABCDEFGHJKLMNPQRSTUVWXYZ");
            if ((types & PasswordCharacterType.Numeric) != 0) characters.Append("0123456789");
            if ((types & PasswordCharacterType.Special) != 0) characters.Append("!#$%&*+-=?@_");
            var bytes = new byte[length];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);
            var password = new StringBuilder(length);
            foreach (byte b in bytes)
                password.Append(characters[b % characters.Length]);
            return password.ToString();
        }
    }
}
