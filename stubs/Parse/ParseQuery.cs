// Stand-in for the Parse SDK (Parse): queries over the users in the JSON store (see ParseUser.cs), filtered and ordered here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Parse
{
    /// <summary>An immutable query: each call gives a new query with one more constraint or sort key.</summary>
    public class ParseQuery<T> where T : ParseObject
    {
        readonly List<Func<ParseObject, bool>> _where = new List<Func<ParseObject, bool>>();
        readonly List<KeyValuePair<string, bool>> _order = new List<KeyValuePair<string, bool>>(); // key, descending

        ParseQuery<T> With(Func<ParseObject, bool> constraint = null, string orderKey = null, bool descending = false, bool thenBy = false)
        {
            var q = new ParseQuery<T>();
            q._where.AddRange(_where);
            if (constraint != null) q._where.Add(constraint);
            if (thenBy || orderKey == null) q._order.AddRange(_order);
            if (orderKey != null) q._order.Add(new KeyValuePair<string, bool>(orderKey, descending));
            return q;
        }

        static Func<ParseObject, bool> On(string key, Func<object, bool> test)
        {
            return o => o.ContainsKey(key) && test(o.fields[key]);
        }

        public ParseQuery<T> WhereContainedIn<TIn>(string key, IEnumerable<TIn> values)
        {
            var list = values.Cast<object>().ToList();
            return With(On(key, v => list.Any(x => Same(v, x))));
        }
        public ParseQuery<T> WhereGreaterThan(string key, object value) { return With(On(key, v => Compare(v, value) > 0)); }
        public ParseQuery<T> WhereLessThan(string key, object value) { return With(On(key, v => Compare(v, value) < 0)); }

        /// <summary>The union of this query's and the others' matches; a query with no constraint adds nothing.</summary>
        public ParseQuery<T> Or(params ParseQuery<T>[] others)
        {
            var parts = new[] { this }.Concat(others).Where(q => q._where.Count > 0).ToList();
            var q2 = new ParseQuery<T>();
            q2._order.AddRange(_order);
            if (parts.Count > 0) q2._where.Add(o => parts.Any(p => p.Matches(o)));
            return q2;
        }

        public ParseQuery<T> OrderByDescending(string key) { return With(orderKey: key, descending: true); }
        public ParseQuery<T> ThenByDescending(string key) { return With(orderKey: key, descending: true, thenBy: true); }

        bool Matches(ParseObject o) { return _where.All(w => w(o)); }

        public Task<IEnumerable<T>> FindAsync()
        {
            // Reads every user from the local parse.json, whatever T is, and filters and sorts in
            // memory, where the Parse SDK sends the query to the Parse server.
            var found = ParseStore.LoadUsers().OfType<JObject>().Select(e => ParseUser.FromStore(e)).Where(Matches).OfType<T>()
                .OrderBy(o => o, Comparer<ParseObject>.Create(Order)).ToList();
            UnityEngine.Debug.Log(string.Format("[Parse] Query found {0} users", found.Count));
            return Task.FromResult<IEnumerable<T>>(found);
        }

        /// <summary>Sort keys in turn; an object without the key comes last whichever the direction.</summary>
        int Order(ParseObject a, ParseObject b)
        {
            foreach (var key in _order)
            {
                bool hasA = a.ContainsKey(key.Key), hasB = b.ContainsKey(key.Key);
                int c = hasA != hasB ? (hasA ? -1 : 1) : !hasA ? 0 : Compare(a.fields[key.Key], b.fields[key.Key]) * (key.Value ? -1 : 1);
                if (c != 0) return c;
            }
            return 0;
        }

        static bool IsNumber(object v) { return v is IConvertible && !(v is string) && !(v is bool) && !(v is char) && !(v is DateTime); }

        static int Compare(object a, object b)
        {
            if (IsNumber(a) && IsNumber(b)) return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
            if (a is string && b is string) return string.CompareOrdinal((string)a, (string)b);
            if (a is bool && b is bool) return ((bool)a).CompareTo((bool)b);
            return a == null ? (b == null ? 0 : -1) : b == null ? 1 : string.CompareOrdinal(a.ToString(), b.ToString());
        }

        static bool Same(object stored, object value)
        {
            value = ParseStore.RoundTrip(value);
            if (IsNumber(stored) && IsNumber(value)) return Convert.ToDouble(stored) == Convert.ToDouble(value);
            return JToken.DeepEquals(stored == null ? JValue.CreateNull() : JToken.FromObject(stored), value == null ? JValue.CreateNull() : JToken.FromObject(value));
        }
    }
}
