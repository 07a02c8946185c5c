// Stand-in for the Android platform: org.json (JSONObject, JSONArray, JSONException) handing on to
// Newtonsoft.Json.Linq. Values convert the way Android's org.json does ("5" reads as 5, etc.).
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Org.Json
{
    public class JSONException : Java.Lang.Exception
    {
        public JSONException(string message) : base(message)
        {
        }
    }

    internal static class JSON
    {
        public static T Parse<T>(string json) where T : JToken
        {
            try
            {
                using var reader = new JsonTextReader(new System.IO.StringReader(json ?? "")) { DateParseHandling = DateParseHandling.None };
                return JToken.ReadFrom(reader) as T ?? throw new JSONException("Value " + json + " cannot be converted to " + typeof(T).Name);
            }
            catch (JsonException e)
            {
                throw new JSONException(e.Message);
            }
        }

        public static JToken From(Java.Lang.Object value)
        {
            switch (value)
            {
                case null: return JValue.CreateNull();
                case JSONObject o: return o.Token;
                case JSONArray a: return a.Token;
                // Any other object, such as a boxed Java number or boolean, is stored as its
                // ToString text, so it serialises quoted; Android's org.json keeps numbers and
                // booleans as they are.
                default: return new JValue(value.ToString());
            }
        }

        public static string AsString(JToken token)
        {
            if (token == null)
            {
                return null;
            }
            if (token is JValue v && v.Type != JTokenType.Null)
            {
                // A decimal such as 5.0 comes back as "5" through .NET's formatting, where
                // Android's getString gives "5.0".
                return v.Type == JTokenType.Boolean ? ((bool)v ? "true" : "false") : Convert.ToString(v.Value, CultureInfo.InvariantCulture);
            }
            return token.Type == JTokenType.Null ? "null" : token.ToString(Formatting.None);
        }

        public static double? AsDouble(JToken token)
        {
            if (token is JValue v && (v.Type == JTokenType.Integer || v.Type == JTokenType.Float))
            {
                return Convert.ToDouble(v.Value, CultureInfo.InvariantCulture);
            }
            if (token is JValue s && s.Type == JTokenType.String && double.TryParse((string)s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
            {
                return d;
            }
            return null;
        }

        public static long? AsLong(JToken token)
        {
            if (token is JValue v && v.Type == JTokenType.Integer)
            {
                return Convert.ToInt64(v.Value, CultureInfo.InvariantCulture);
            }
            var d = AsDouble(token);
            return d.HasValue ? (long)d.Value : (long?)null;
        }

        public static T Require<T>(T? value, object where, string type) where T : struct
        {
            return value ?? throw new JSONException($"Value at {where} is not a {type}.");
        }
    }

    public class JSONObject : Java.Lang.Object
    {
        internal JObject Token { get; }

        public JSONObject()
        {
            Token = new JObject();
        }

        public JSONObject(string json)
        {
            Token = JSON.Parse<JObject>(json);
        }

        internal JSONObject(JObject token)
        {
            Token = token;
        }

        public int Length() => Token.Count;

        // Java's put with a null value removes the name.
        public JSONObject Put(string name, Java.Lang.Object value) => PutToken(name, value == null ? null : JSON.From(value));
        public JSONObject Put(string name, string value) => PutToken(name, value == null ? null : new JValue(value));
        public JSONObject Put(string name, int value) => PutToken(name, new JValue(value));
        public JSONObject Put(string name, bool value) => PutToken(name, new JValue(value));

        JSONObject PutToken(string name, JToken value)
        {
            if (name == null)
            {
                throw new JSONException("Names must be non-null");
            }
            if (value == null)
            {
                Token.Remove(name);
            }
            else
            {
                Token[name] = value;
            }
            return this;
        }

        JToken Find(string name) => Token.TryGetValue(name, out var v) ? v : throw new JSONException("No value for " + name);

        public string GetString(string name) => JSON.AsString(Find(name));
        public int GetInt(string name) => (int)JSON.Require(JSON.AsLong(Find(name)), name, "int");
        public JSONArray GetJSONArray(string name) => Find(name) is JArray a ? new JSONArray(a) : throw new JSONException($"Value at {name} is not a JSONArray.");

        JToken OptToken(string name) => Token.TryGetValue(name, out var v) ? v : null;

        public string OptString(string name) => OptString(name, "");
        public string OptString(string name, string fallback) => JSON.AsString(OptToken(name)) ?? fallback;
        public int OptInt(string name) => OptInt(name, 0);
        public int OptInt(string name, int fallback) => (int)(JSON.AsLong(OptToken(name)) ?? fallback);

        public override string ToString() => Token.ToString(Formatting.None);
    }

    public class JSONArray : Java.Lang.Object
    {
        internal JArray Token { get; }

        public JSONArray()
        {
            Token = new JArray();
        }

        public JSONArray(string json)
        {
            Token = JSON.Parse<JArray>(json);
        }

        internal JSONArray(JArray token)
        {
            Token = token;
        }

        public int Length() => Token.Count;

        public JSONArray Put(Java.Lang.Object value) => Add(JSON.From(value));

        public JSONArray Put(int index, Java.Lang.Object value)
        {
            while (Token.Count <= index)
            {
                Token.Add(JValue.CreateNull());
            }
            Token[index] = JSON.From(value);
            return this;
        }

        JSONArray Add(JToken token)
        {
            Token.Add(token);
            return this;
        }

        JToken Find(int index) => index >= 0 && index < Token.Count ? Token[index] : throw new JSONException($"Index {index} out of range [0..{Token.Count})");

        public JSONObject GetJSONObject(int index) => Find(index) is JObject o ? new JSONObject(o) : throw new JSONException($"Value at {index} is not a JSONObject.");

        public override string ToString() => Token.ToString(Formatting.None);
    }
}
