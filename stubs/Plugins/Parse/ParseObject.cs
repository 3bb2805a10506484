// Stand-in for the Parse SDK (ParseObject, attributes, ParseACL, ParseException, ParseRelation): a plain game server,
// an in-process store per class name; saves assign object ids; tasks come back already completed.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Parse
{
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public sealed class ParseClassNameAttribute : Attribute
	{
		public ParseClassNameAttribute(string className) { ClassName = className; }
		public string ClassName { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ParseFieldNameAttribute : Attribute
	{
		public ParseFieldNameAttribute(string fieldName) { FieldName = fieldName; }
		public string FieldName { get; private set; }
	}

	public class ParseException : Exception
	{
		public enum ErrorCode
		{
			OtherCause = -1,
			ConnectionFailed = 100,
			ObjectNotFound = 101,
			InvalidQuery = 102,
			UsernameMissing = 200,
			PasswordMissing = 201,
			UsernameTaken = 202,
			EmailTaken = 203
		}

		public ParseException(ErrorCode code, string message) : base(message) { Code = code; }
		public ErrorCode Code { get; private set; }
	}

	/// <summary>
	/// Only records the settings: no read or write here checks them, while the Parse server
	/// enforces ACLs.
	/// </summary>
	public class ParseACL
	{
		readonly Dictionary<string, bool> _read = new Dictionary<string, bool>();
		readonly Dictionary<string, bool> _write = new Dictionary<string, bool>();

		public bool PublicReadAccess { get; set; }
		public bool PublicWriteAccess { get; set; }

		public void SetReadAccess(ParseUser user, bool allowed) { _read[user.ObjectId ?? ""] = allowed; }
		public void SetWriteAccess(ParseUser user, bool allowed) { _write[user.ObjectId ?? ""] = allowed; }
	}

	public abstract class ParseRelationBase
	{
		internal HashSet<string> Ids = new HashSet<string>();
		internal abstract ParseRelationBase Clone();
	}

	/// <summary>Ids of the related objects; saved with the object that owns it.</summary>
	public sealed class ParseRelation<T> : ParseRelationBase where T : ParseObject
	{
		public void Add(T obj)
		{
			if (obj.ObjectId == null) throw new InvalidOperationException("Save the object before adding it to a relation.");
			Ids.Add(obj.ObjectId);
		}

		public ParseQuery<T> Query
		{
			get
			{
				HashSet<string> ids = new HashSet<string>(Ids);
				return new ParseQuery<T>().Where(d => ids.Contains((string)d["objectId"]));
			}
		}

		internal override ParseRelationBase Clone() { return new ParseRelation<T> { Ids = new HashSet<string>(Ids) }; }
	}

	public class ParseObject
	{
		internal static readonly object Lock = new object();
		static readonly Dictionary<string, Type> Subclasses = new Dictionary<string, Type>();
		// class name -> object id -> fields (with "objectId", "createdAt", "updatedAt")
		static readonly Dictionary<string, Dictionary<string, Dictionary<string, object>>> Store = new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();
		static int _nextId;

		readonly Dictionary<string, object> _fields = new Dictionary<string, object>();

		protected ParseObject()
		{
			ParseClassNameAttribute attribute = GetType().GetCustomAttribute<ParseClassNameAttribute>(true);
			ClassName = attribute != null ? attribute.ClassName : GetType().Name;
		}

		public ParseObject(string className) { ClassName = className; }

		public string ClassName { get; private set; }
		public string ObjectId { get; set; }
		public DateTime? CreatedAt { get; private set; }
		public DateTime? UpdatedAt { get; private set; }

		public ParseACL ACL
		{
			get { object v; return _fields.TryGetValue("ACL", out v) ? (ParseACL)v : null; }
			set { _fields["ACL"] = value; }
		}

		protected T GetProperty<T>([CallerMemberName] string propertyName = null)
		{
			object v;
			return _fields.TryGetValue(FieldName(propertyName), out v) ? Convert<T>(v) : default(T);
		}

		protected void SetProperty<T>(T value, [CallerMemberName] string propertyName = null)
		{
			_fields[FieldName(propertyName)] = value;
		}

		protected ParseRelation<T> GetRelationProperty<T>([CallerMemberName] string propertyName = null) where T : ParseObject
		{
			return GetRelation<T>(FieldName(propertyName));
		}

		public ParseRelation<T> GetRelation<T>(string key) where T : ParseObject
		{
			object v;
			_fields.TryGetValue(key, out v);
			ParseRelation<T> relation = v as ParseRelation<T>;
			if (relation == null)
			{
				relation = new ParseRelation<T>();
				if (v is ParseRelationBase) relation.Ids = ((ParseRelationBase)v).Ids;
				_fields[key] = relation;
			}
			return relation;
		}

		/// <summary>
		/// Writes to the in-process store at once and returns an already finished task, so code
		/// awaiting it resumes synchronously; the real SDK sends the save to the server and
		/// completes later, and nothing here outlives the process.
		/// </summary>
		public virtual Task SaveAsync()
		{
			Save();
			return Task.CompletedTask;
		}

		/// <summary>Writes the fields into the store (merging with what is stored), assigning an id on the first save.</summary>
		internal void Save()
		{
			lock (Lock)
			{
				Dictionary<string, Dictionary<string, object>> table;
				if (!Store.TryGetValue(ClassName, out table))
					Store[ClassName] = table = new Dictionary<string, Dictionary<string, object>>();
				// Created and updated times come from the local clock rather than from the server.
				DateTime now = DateTime.UtcNow;
				if (ObjectId == null)
				{
					// A process-wide counter formatted as ten hex digits gives ids such as
					// 0000000001 for the first save, instead of ids made by the server.
					ObjectId = (++_nextId).ToString("x10");
					CreatedAt = now;
				}
				UpdatedAt = now;
				Dictionary<string, object> row;
				if (!table.TryGetValue(ObjectId, out row))
					table[ObjectId] = row = new Dictionary<string, object> { { "objectId", ObjectId }, { "createdAt", CreatedAt ?? now } };
				row["updatedAt"] = now;
				foreach (KeyValuePair<string, object> field in _fields)
					row[field.Key] = Copy(field.Value);
			}
		}

		public static void RegisterSubclass<T>() where T : ParseObject, new()
		{
			lock (Lock)
				Subclasses[new T().ClassName] = typeof(T);
		}

		/// <summary>Host/test hook: while set, queries fail as with no connection to the server.</summary>
		public static bool Unreachable;

		/// <summary>Host/test hook: empties the store, logs the current user out and reaches the server again.</summary>
		public static void ClearStore()
		{
			lock (Lock)
			{
				Unreachable = false;
				Store.Clear();
				ParseUser.LogOut();
			}
		}

		/// <summary>Stored rows of a class (caller holds Lock).</summary>
		internal static IEnumerable<Dictionary<string, object>> Rows(string className)
		{
			Dictionary<string, Dictionary<string, object>> table;
			return Store.TryGetValue(className, out table) ? table.Values : (IEnumerable<Dictionary<string, object>>)new Dictionary<string, object>[0];
		}

		/// <summary>An object of the registered subclass (or of want) filled from a stored row.</summary>
		internal static ParseObject FromRow(string className, Type want, Dictionary<string, object> row)
		{
			Type type;
			Subclasses.TryGetValue(className, out type);
			if (type == null || !want.IsAssignableFrom(type)) type = want;
			ParseObject o = type == typeof(ParseObject) ? new ParseObject(className) : (ParseObject)Activator.CreateInstance(type, true);
			o.ClassName = className;
			o.ObjectId = (string)row["objectId"];
			o.CreatedAt = (DateTime)row["createdAt"];
			o.UpdatedAt = (DateTime)row["updatedAt"];
			foreach (KeyValuePair<string, object> field in row)
				if (field.Key != "objectId" && field.Key != "createdAt" && field.Key != "updatedAt")
					o._fields[field.Key] = Copy(field.Value);
			return o;
		}

		static object Copy(object value)
		{
			ParseRelationBase relation = value as ParseRelationBase;
			return relation != null ? relation.Clone() : value;
		}

		string FieldName(string propertyName)
		{
			foreach (PropertyInfo p in GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
				if (p.Name == propertyName)
				{
					ParseFieldNameAttribute attribute = p.GetCustomAttribute<ParseFieldNameAttribute>(true);
					if (attribute != null) return attribute.FieldName;
				}
			return propertyName;
		}

		internal static T Convert<T>(object value)
		{
			if (value == null) return default(T);
			if (value is T) return (T)value;
			Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			return (T)(type.IsEnum ? Enum.ToObject(type, value) : System.Convert.ChangeType(value, type));
		}
	}
}
