/*
 * Two authentication kinds, MyAccount and Administration, with implicit values 0 and 1.
 */
using System.Web;

namespace ralmeVio
{
    namespace Web
    {
        public enum AuthenticationType
        {
            MyAccount,
            Administration
        }
    }
}
