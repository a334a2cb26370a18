/*
 * Combinable flags for password character classes; for example, LCase | Numeric equals 5.
 */
using System;
using System.Web;

namespace ralmeVio
{
	namespace Web
	{
    [Flags]
    public enum PasswordCharacterType
    {
      LCase = 1,
      UCase = 2,
      Numeric = 4,
      Special = 8
    }
	}
}
