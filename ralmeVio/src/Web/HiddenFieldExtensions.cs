using System.Web.UI.WebControls;

namespace ralmeVio.Web
{
    /// <summary>
    /// A hidden field's value read and written as a typed value (a control keeps its state in one across postbacks).
    /// </summary>
    public static class HiddenFieldExtensions
    {
        /// <summary>
        /// The field's value as T; T's default when the field is empty.
        /// </summary>
        public static T TryGetValue<T>(this HiddenField field)
        {
            return field.Value.Convert<T>();
        }

        /// <summary>
        /// Keeps the value in the field as its text.
        /// </summary>
        public static void Set<T>(this HiddenField field, T value)
        {
            field.Value = value == null ? string.Empty : value.ToString();
        }
    }
}
