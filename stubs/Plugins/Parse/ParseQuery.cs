// Stand-in for the Parse SDK's ParseQuery<T>: immutable query evaluated over the in-process store
// (field comparisons by field name, "objectId"/"createdAt"/"updatedAt" included).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseQuery<T> where T : ParseObject
	{
		readonly string _className;
		List<Func<IDictionary<string, object>, bool>> _where = new List<Func<IDictionary<string, object>, bool>>();
		List<KeyValuePair<string, bool>> _order = new List<KeyValuePair<string, bool>>();	// field, descending
		/// <summary>
		/// -1 means no limit, so a query without Limit returns every matching row, whereas the
		/// Parse server caps such a query at 100 results.
		/// </summary>
		int _limit = -1;

		public ParseQuery() : this(ClassNameOf()) { }

		public ParseQuery(string className) { _className = className; }

		static string ClassNameOf()
		{
			ParseClassNameAttribute attribute = (ParseClassNameAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(ParseClassNameAttribute), true);
			return attribute != null ? attribute.ClassName : typeof(T).Name;
		}

		ParseQuery<T> With(Action<ParseQuery<T>> change)
		{
			ParseQuery<T> q = new ParseQuery<T>(_className) { _where = new List<Func<IDictionary<string, object>, bool>>(_where),
				_order = new List<KeyValuePair<string, bool>>(_order), _limit = _limit };
			change(q);
			return q;
		}

		internal ParseQuery<T> Where(Func<IDictionary<string, object>, bool> condition) { return With(q => q._where.Add(condition)); }

		static object Value(IDictionary<string, object> row, string key)
		{
			object v;
			return row.TryGetValue(key, out v) ? v : null;
		}

		#region Conditions

		public ParseQuery<T> WhereGreaterThanOrEqualTo(string key, object value) { return Where(r => Value(r, key) != null && Compare(Value(r, key), value) >= 0); }
		public ParseQuery<T> WhereLessThan(string key, object value) { return Where(r => Value(r, key) != null && Compare(Value(r, key), value) < 0); }

		public ParseQuery<T> WhereEqualTo(string key, object value) { return Where(r => Equals(Value(r, key), value)); }

		#endregion

		#region Order and paging

		public ParseQuery<T> OrderByDescending(string key) { return With(q => { q._order.Clear(); q._order.Add(new KeyValuePair<string, bool>(key, true)); }); }
		public ParseQuery<T> Limit(int count) { return With(q => q._limit = count); }

		#endregion

		#region Running

		List<T> Run(bool page)
		{
			lock (ParseObject.Lock)
			{
				IEnumerable<Dictionary<string, object>> rows = ParseObject.Rows(_className).Where(r => _where.All(c => c(r))).ToList();
				if (_order.Count > 0)
				{
					List<Dictionary<string, object>> sorted = rows.ToList();
					sorted.Sort((a, b) =>
					{
						foreach (KeyValuePair<string, bool> o in _order)
						{
							int c = Compare(Value(a, o.Key), Value(b, o.Key));
							if (c != 0) return o.Value ? -c : c;
						}
						return 0;
					});
					rows = sorted;
				}
				if (page && _limit >= 0) rows = rows.Take(_limit);
				return rows.Select(r => (T)ParseObject.FromRow(_className, typeof(T), r)).ToList();
			}
		}

		public Task<IEnumerable<T>> FindAsync()
		{
			if (ParseObject.Unreachable) return Task.FromException<IEnumerable<T>>(new ParseException(ParseException.ErrorCode.ConnectionFailed, "The server cannot be reached."));
			return Task.FromResult<IEnumerable<T>>(Run(true));
		}

		/// <summary>
		/// Unlike FindAsync, this does not check ParseObject.Unreachable, so a count still succeeds
		/// while the store is marked unreachable, where the real SDK's network call would fail.
		/// </summary>
		public Task<int> CountAsync() { return Task.FromResult(Run(false).Count); }

		public Task<T> FirstOrDefaultAsync() { return Task.FromResult(Limit(1).Run(true).FirstOrDefault()); }

		public Task<T> FirstAsync()
		{
			T first = Limit(1).Run(true).FirstOrDefault();
			return first != null ? Task.FromResult(first) : Task.FromException<T>(new ParseException(ParseException.ErrorCode.ObjectNotFound, "No results matched the query."));
		}

		#endregion

		#region Comparison

		static bool IsNumber(object v)
		{
			return v is int || v is long || v is float || v is double || v is short || v is byte || v is decimal || v is uint || v is ulong;
		}

		// Missing values sort first.
		static int Compare(object a, object b)
		{
			if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
			if (IsNumber(a) && IsNumber(b)) return System.Convert.ToDouble(a).CompareTo(System.Convert.ToDouble(b));
			if (a is string && b is string) return string.CompareOrdinal((string)a, (string)b);
			return Comparer.Default.Compare(a, b);
		}

		#endregion
	}
}
