// Part of the SmartFox 2X client API replacement (namespace Sfs2X.Util): turns an SFSObject into
// a JSON object and back, as the replacement's wire format carries it (int -> JSON integer,
// string -> JSON string, bool -> true/false, nested SFSObject -> object).
using System;
using System.Text.Json;
using Sfs2X.Entities.Data;

namespace Sfs2X.Util
{
    public static class SFSWire
    {
        public static SFSObject FromJson(JsonElement e)
        {
            SFSObject obj = new SFSObject();
            foreach (JsonProperty p in e.EnumerateObject())
            {
                switch (p.Value.ValueKind)
                {
                    case JsonValueKind.Number: obj.PutInt(p.Name, p.Value.GetInt32()); break;
                    case JsonValueKind.String: obj.PutUtfString(p.Name, p.Value.GetString()); break;
                    case JsonValueKind.Null: obj.PutUtfString(p.Name, null); break;
                    case JsonValueKind.True: obj.PutBool(p.Name, true); break;
                    case JsonValueKind.False: obj.PutBool(p.Name, false); break;
                    case JsonValueKind.Object: obj.PutSFSObject(p.Name, FromJson(p.Value)); break;
                    default: throw new InvalidOperationException("not in the SFSObject wire format: " + p.Name);
                }
            }
            return obj;
        }

        internal static void Write(Utf8JsonWriter w, SFSObject obj)
        {
            w.WriteStartObject();
            if (obj != null)
            {
                foreach (string key in obj.GetKeys())
                {
                    w.WritePropertyName(key);
                    object val = obj.Raw(key);
                    switch (val)
                    {
                        case int i: w.WriteNumberValue(i); break;
                        case bool b: w.WriteBooleanValue(b); break;
                        case ISFSObject o: Write(w, (SFSObject)o); break;
                        default: w.WriteStringValue((string)val); break;
                    }
                }
            }
            w.WriteEndObject();
        }
    }
}
