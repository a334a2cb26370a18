using System.ComponentModel;

namespace ralmeVio.Web
{
    /// <summary>
    /// Converts the text of a setting, a control or a property to the type wanted.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// The value of the text as T ("12" as int, "true" as bool, a name as an enum); text as it is; an empty or
        /// missing text gives default(T) for any other T, a text T cannot read throws.
        /// </summary>
        public static T ConvertData<T>(string value)
        {
            // Text stays as it is: an empty box reads as "" (the callers compare it with string.Empty).
            if (typeof(T) == typeof(string))
                return (T)(object)value;
            if (string.IsNullOrEmpty(value))
                return default(T);
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(value);
        }
    }
}
