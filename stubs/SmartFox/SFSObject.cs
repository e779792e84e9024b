// Replacement for the SmartFox 2X client API's data object (Sfs2X.Entities.Data.ISFSObject /
// SFSObject): a plain typed key-value object. Each value keeps its type (int, string, bool or a
// nested object); reading a key with another type's getter throws InvalidCastException, and a
// missing key reads as the type's default (0, null, false).
using System.Collections.Generic;
using System.Linq;

namespace Sfs2X.Entities.Data
{
    public interface ISFSObject
    {
        bool ContainsKey(string key);
        string[] GetKeys();
        int GetInt(string key);
        string GetUtfString(string key);
        bool GetBool(string key);
        void PutInt(string key, int val);
        void PutUtfString(string key, string val);
        void PutBool(string key, bool val);
        void PutSFSObject(string key, ISFSObject val);
    }

    public class SFSObject : ISFSObject
    {
        readonly Dictionary<string, object> data = new Dictionary<string, object>();

        public bool ContainsKey(string key) { return data.ContainsKey(key); }
        public string[] GetKeys() { return data.Keys.ToArray(); }

        public int GetInt(string key) { return Get<int>(key); }
        public string GetUtfString(string key) { return Get<string>(key); }
        public bool GetBool(string key) { return Get<bool>(key); }

        public void PutInt(string key, int val) { data[key] = val; }
        public void PutUtfString(string key, string val) { data[key] = val; }
        public void PutBool(string key, bool val) { data[key] = val; }
        public void PutSFSObject(string key, ISFSObject val) { data[key] = val; }

        // The stored value as it is (for the wire writer).
        internal object Raw(string key) { return data[key]; }

        T Get<T>(string key)
        {
            object val;
            return data.TryGetValue(key, out val) ? (T)val : default(T);
        }
    }
}
