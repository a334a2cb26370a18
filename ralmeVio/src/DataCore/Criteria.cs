using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// One search criterion: a field (Key), an Operand and a Value. Criteria taken from a query string carry their
    /// dictionary entry (ObjectKey), whose field and operand they use unless Key or Operand is set. In the query
    /// string a criterion is "QSValue=Value"; in the criteria text it is "(Key@Operand@Value)".
    /// </summary>
    public class Criteria
    {
        string key;
        Operand? operand;

        public string Key
        {
            get { return key ?? ObjectKey.DBObject; }
            set { key = value; }
        }

        public Operand Operand
        {
            get { return operand ?? ObjectKey.Operand; }
            set { operand = value; }
        }

        public object Value { get; set; }

        public CriteriaStruct ObjectKey { get; set; }

        public string ToQueryString()
        {
            return string.Format("{0}={1}", ObjectKey.QSValue ?? Key, Value);
        }

        /// <summary>
        /// The criterion in the criteria text that QueryExtensions reads.
        /// </summary>
        public string ToExpression()
        {
            return string.Format("({0}@{1}@{2})", Key, Operand, Value);
        }

        /// <summary>
        /// The criteria of a query string ("a=1&amp;b=2", or a URL with one): each name that the criteria dictionary
        /// knows, with a value, gives a criterion; the handler, if any, sees each before it is returned.
        /// </summary>
        public static List<Criteria> DecodeCriteria(string queryString, Action<Criteria> handler)
        {
            var result = new List<Criteria>();
            if (string.IsNullOrEmpty(queryString))
                return result;
            foreach (string pair in queryString.Substring(queryString.IndexOf('?') + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                if (equals <= 0 || equals == pair.Length - 1)
                    continue;
                CriteriaStruct entry = CriteriaDictionary.GetCriteriaStructByQueryString(pair.Substring(0, equals).Trim());
                if (string.IsNullOrEmpty(entry.QSValue))
                    continue;
                var criteria = new Criteria { ObjectKey = entry, Value = pair.Substring(equals + 1) };
                if (handler != null)
                    handler(criteria);
                result.Add(criteria);
            }
            return result;
        }

        /// <summary>
        /// The criteria text of a query string's criteria, joined with And ("((A@Equal@1)And(B@In@2,3))").
        /// </summary>
        public static string DecodeCriteriaToExpression(string queryString)
        {
            return DecodeCriteria(queryString, null).ToExpression();
        }
    }
}
