/*
 * Turns the criteria text into a predicate with a small recursive parser. Sequence walks groups
 * and joiners, Condition reads one condition, and Matches walks its property path on each row
 * before Compare tests the value found. Text values are converted to the type of the row's value,
 * and Comparable brings both sides to a common form for ValueComparer. Sort uses the same
 * comparer, so filtering and ordering agree on how values compare. Filter parses once and then
 * runs the predicate per row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// Applies the criteria text to rows. A condition is "(Field@Operand@Value)"; conditions join as
    /// "(A)And(B)" or "(A)Or(B)", in parentheses to any depth, taken left to right. The field is a property path
    /// ("Member.Person.LastName"); where a step is a collection, any element may match. A field that is no property
    /// is a method of the row taking the operand and the value and answering whether the row matches
    /// ("NewInLastDays@Equal@14"). "In" takes a comma-separated list; "Like" matches a part, ignoring case;
    /// "Between" takes "min-max" with either end open.
    /// </summary>
    public static class QueryExtensions
    {
        public static bool Evaluate<T>(string expression, T item)
        {
            return Evaluate(expression, item, typeof(T));
        }

        /// <summary>
        /// A null or empty text matches every row; otherwise the whole text is parsed on each call.
        /// </summary>
        public static bool Evaluate(string expression, object item, Type type)
        {
            if (string.IsNullOrEmpty(expression))
                return true;
            int position = 0;
            return Sequence(expression, ref position)(item);
        }

        public static IEnumerable<T> Filter<T>(this IEnumerable<T> rows, string expression)
        {
            if (string.IsNullOrEmpty(expression))
                return rows;
            int position = 0;
            var predicate = Sequence(expression, ref position);
            return rows.Where(r => predicate(r));
        }

        public static IEnumerable<T> Sort<T>(this IEnumerable<T> rows, IEnumerable<OrderByStruct> orderings)
        {
            IOrderedEnumerable<T> sorted = null;
            foreach (var order in orderings ?? new OrderByStruct[0])
            {
                var o = order;
                // The loop variable is copied so each key lambda keeps its own ordering. A row
                // whose path is missing or null gets a null key, which sorts first ascending.
                Func<T, object> key = r => Comparable(Value(r, o.FieldName));
                if (sorted == null)
                    sorted = o.Direction == OrderDirection.Descending ? rows.OrderByDescending(key, ValueComparer.Instance) : rows.OrderBy(key, ValueComparer.Instance);
                else
                    sorted = o.Direction == OrderDirection.Descending ? sorted.ThenByDescending(key, ValueComparer.Instance) : sorted.ThenBy(key, ValueComparer.Instance);
            }
            return sorted ?? rows;
        }

        /// <summary>
        /// The rows of one page after filtering and sorting, with the count of all that matched.
        /// </summary>
        public static CustomDataSource Page<T>(this IEnumerable<T> rows, string expression, IEnumerable<OrderByStruct> orderings, int startIndex, int count)
        {
            // Filtering and sorting run over all rows, so the count covers every match. With 45
            // matches, startIndex 20 and count 10, the page holds rows 21 to 30 and the total is
            // 45; a negative start reads as 0 and a negative count as all.
            var matched = rows.Filter(expression).Sort(orderings).ToList();
            return new CustomDataSource(matched.Skip(Math.Max(startIndex, 0)).Take(count < 0 ? int.MaxValue : count).ToList(), matched.Count);
        }

        static Func<object, bool> Sequence(string text, ref int position)
        {
            Func<object, bool> result = null;
            string joiner = null;
            while (position < text.Length)
            {
                // A closing parenthesis ends this group; the caller steps over it.
                if (text[position] == ')')
                    break;
                // Text between groups is the joiner for the next group: "Or" in any case means or,
                // and anything else means and.
                if (text[position] != '(')
                {
                    int start = position;
                    while (position < text.Length && text[position] != '(')
                        position++;
                    joiner = text.Substring(start, position - start).Trim();
                    continue;
                }
                position++;
                Func<object, bool> operand;
                if (position < text.Length && text[position] == '(')
                    operand = Sequence(text, ref position);
                else
                {
                    int start = position, depth = 0;
                    // Depth counting lets a condition's value hold balanced parentheses.
                    while (position < text.Length && (text[position] != ')' || depth > 0))
                    {
                        if (text[position] == '(') depth++;
                        if (text[position] == ')') depth--;
                        position++;
                    }
                    operand = Condition(text.Substring(start, position - start));
                }
                position++;
                if (result == null)
                    result = operand;
                else
                {
                    var left = result;
                    // There is no precedence: "(A)Or(B)And(C)" is read as (A or B) and C.
                    result = "Or".Equals(joiner, StringComparison.OrdinalIgnoreCase) ? (Func<object, bool>)(r => left(r) || operand(r)) : (r => left(r) && operand(r));
                }
            }
            return result ?? (r => true);
        }

        static Func<object, bool> Condition(string text)
        {
            // At most three parts, so a value may itself contain '@'; a condition with fewer parts
            // matches every row.
            string[] parts = text.Split(new[] { '@' }, 3);
            if (parts.Length < 3)
                return r => true;
            string field = parts[0].Trim(), value = parts[2];
            // The operand is parsed once, ignoring case; an unknown name throws here, while the
            // text is parsed.
            Operand operand = (Operand)Enum.Parse(typeof(Operand), parts[1].Trim(), true);
            return r => Matches(r, field.Split('.'), 0, operand, value);
        }

        static bool Matches(object item, string[] path, int step, Operand operand, string value)
        {
            // Once the whole path has been walked, the value found is compared as it is, even if
            // it is a collection.
            if (step == path.Length)
                return Compare(item, operand, value);
            // A null part way along is compared as null, so "(Member.Person.LastName@Equal@null)"
            // matches rows whose Member or Person is null.
            if (item == null)
                return Compare(null, operand, value);
            // Strings are kept out of the element walk. Each element of a collection continues the
            // path at the same step, and one match is enough.
            if (!(item is string) && item is IEnumerable)
                return ((IEnumerable)item).Cast<object>().Any(i => Matches(i, path, step, operand, value));
            var type = item.GetType();
            var member = Member(type, path[step]);
            if (member == null)
            {
                // The method is found by name ignoring case and must take two strings:
                // "NewInLastDays@Equal@14" calls NewInLastDays("Equal", "14") on the row.
                var method = type.GetMethod(path[step], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase, null, new[] { typeof(string), typeof(string) }, null);
                if (method == null)
                    throw new ArgumentException(string.Format("{0} has no criteria field {1}", type.Name, path[step]));
                return (bool)method.Invoke(item, new object[] { operand.ToString(), value });
            }
            return Matches(Get(member, item), path, step + 1, operand, value);
        }

        static MemberInfo Member(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            // A property wins over a field of the same name; both are matched ignoring case.
            return (MemberInfo)type.GetProperty(name, flags) ?? type.GetField(name, flags);
        }

        static object Get(MemberInfo member, object item)
        {
            var property = member as PropertyInfo;
            return property != null ? property.GetValue(item, null) : ((FieldInfo)member).GetValue(item);
        }

        /// <summary>
        /// The value at a property path of a row, or null where a step is null or missing.
        /// </summary>
        public static object Value(object item, string path)
        {
            foreach (var name in path.Split('.'))
            {
                // Unlike Matches, a missing member gives null here rather than an exception, and
                // collections are not walked.
                if (item == null)
                    return null;
                var member = Member(item.GetType(), name);
                if (member == null)
                    return null;
                item = Get(member, item);
            }
            return item;
        }

        static bool Compare(object actual, Operand operand, string value)
        {
            switch (operand)
            {
                case Operand.None:
                    return true;
                case Operand.In:
                    // Each listed value is trimmed and tested with Equal, so "1, 2,3" matches 1, 2
                    // or 3.
                    return value.Split(',').Any(v => Equal(actual, v.Trim()));
                case Operand.Like:
                    // Wildcards are dropped from both ends and the rest is looked for anywhere in
                    // the text: "%smith%" matches "Smithson".
                    return actual != null && System.Convert.ToString(actual, CultureInfo.InvariantCulture).IndexOf(value.Trim('%', '*'), StringComparison.OrdinalIgnoreCase) >= 0;
                case Operand.Equal:
                    return Equal(actual, value);
                case Operand.NotEqual:
                    return !Equal(actual, value);
            }
            // Ordered comparisons never match a missing value.
            if (actual == null)
                return false;
            if (operand == Operand.Between)
            {
                // The text is split at the first dash: "100000-" checks only the lower end,
                // "-200000" only the upper, and a value without a dash is an equality test.
                int dash = value.IndexOf('-');
                if (dash < 0)
                    return Equal(actual, value);
                string low = value.Substring(0, dash).Trim(), high = value.Substring(dash + 1).Trim();
                return (low.Length == 0 || Compare(actual, Operand.GreaterThanOrEqual, low)) && (high.Length == 0 || Compare(actual, Operand.LessThanOrEqual, high));
            }
            // The text is first converted to the type of the row's value, so both sides reach
            // ValueComparer in the same form.
            int compared = ValueComparer.Instance.Compare(Comparable(actual), Comparable(Convert(value, actual.GetType())));
            switch (operand)
            {
                case Operand.GreaterThan: return compared > 0;
                case Operand.GreaterThanOrEqual: return compared >= 0;
                case Operand.LessThan: return compared < 0;
                default: return compared <= 0;
            }
        }

        static bool Equal(object actual, string value)
        {
            if (actual == null)
                return string.IsNullOrEmpty(value) || value.Equals("null", StringComparison.OrdinalIgnoreCase);
            object expected = Convert(value, actual.GetType());
            // Text that cannot be converted to the value's type never equals it.
            if (expected == null)
                return false;
            if (actual is string)
                return string.Equals((string)actual, (string)expected, StringComparison.OrdinalIgnoreCase);
            return ValueComparer.Instance.Compare(Comparable(actual), Comparable(expected)) == 0;
        }

        static object Convert(string value, Type type)
        {
            // Conversion failures of these three kinds give null rather than throwing.
            try
            {
                if (type.IsEnum)
                {
                    int number;
                    // Enums take either a number or a name, ignoring case.
                    return int.TryParse(value, out number) ? Enum.ToObject(type, number) : Enum.Parse(type, value, true);
                }
                return EntityMapping.Parse(value, type);
            }
            catch (FormatException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
            catch (OverflowException)
            {
                return null;
            }
        }

        static object Comparable(object value)
        {
            if (value == null || value is string || value is DateTime || value is bool)
                return value;
            // Enums and numbers become decimal, so values of different numeric types compare by
            // amount: an int 5 and a long 5 are equal.
            if (value is Enum)
                return System.Convert.ToDecimal(System.Convert.ToInt64(value));
            if (value is IConvertible)
            {
                // IConvertible types that are not numbers, such as char, fail this conversion and
                // compare as text.
                try { return System.Convert.ToDecimal(value, CultureInfo.InvariantCulture); }
                catch (Exception) { return value.ToString(); }
            }
            return value.ToString();
        }

        sealed class ValueComparer : IComparer<object>
        {
            public static readonly ValueComparer Instance = new ValueComparer();

            public int Compare(object x, object y)
            {
                // Null sorts before any value and equals only null.
                if (x == null || y == null)
                    return x == null ? (y == null ? 0 : -1) : 1;
                // If either side is text, both compare as text ignoring case, so numbers stored as
                // strings order as text: "10" comes before "9".
                if (x is string || y is string)
                    return string.Compare(x.ToString(), y.ToString(), StringComparison.OrdinalIgnoreCase);
                if (x.GetType() != y.GetType())
                    return string.Compare(x.ToString(), y.ToString(), StringComparison.Ordinal);
                // Every value here has passed through Comparable, so same-typed values are
                // decimals, dates or booleans, each of which implements IComparable.
                return ((IComparable)x).CompareTo(y);
            }
        }
    }
}
