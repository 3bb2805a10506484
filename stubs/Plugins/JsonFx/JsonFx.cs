// Stand-in for the JsonFx JSON library: JsonWriter.Serialize and JsonReader.Deserialize<T>, handed on to Newtonsoft.Json
// (public fields and properties by name, enums as numbers, non-public setters written on reading).
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
	public class JsonWriter
	{
		internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new SetterResolver() };

		public static string Serialize(object value)
		{
			return JsonConvert.SerializeObject(value, Settings);
		}

		// Lets properties with protected or private setters be read back.
		class SetterResolver : DefaultContractResolver
		{
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				PropertyInfo info = member as PropertyInfo;
				if (!property.Writable && info != null && info.GetSetMethod(true) != null)
					property.Writable = true;
				return property;
			}
		}
	}

	public class JsonReader
	{
		readonly string _text;

		public JsonReader(string text)
		{
			_text = text;
		}

		public T Deserialize<T>()
		{
			if (string.IsNullOrWhiteSpace(_text))
				return default(T);
			return JsonConvert.DeserializeObject<T>(_text, JsonWriter.Settings);
		}
	}
}
