// Stand-in for the Unity engine (not rebuilt): WWW over file:// and http:// URLs, asset bundles in the JSON
// bundle form { "<asset name>": { "type": "<class>", ...fields } } (a GameObject: its "scripts": [...]), and the
// Android bridge class, which records its calls and writes them to the log since no Android device is here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool done;
        byte[] data;
        AssetBundle bundle;

        public string error { get; private set; }
        public bool isDone { get { return done; } }
        public string text { get { return data == null ? "" : Encoding.UTF8.GetString(data); } }

        public WWW(string url)
        {
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                Task.Run(async () =>
                {
                    try
                    {
                        var response = await http.GetAsync(url);
                        data = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                    catch (Exception e) { error = e.Message; }
                    done = true;
                });
                return;
            }
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
            while (path.StartsWith("//")) path = path.Substring(1);
            try { data = File.ReadAllBytes(path); }
            catch (Exception e) { error = "Couldn't open file " + path + ": " + e.Message; }
            done = true;
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && data != null && error == null) bundle = AssetBundle.CreateFromMemoryImmediate(data);
                return bundle;
            }
        }

        public void Dispose() { }
    }

    public class AssetBundle : Object
    {
        Dictionary<string, JsonElement> assets;

        public static AssetBundle CreateFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            return CreateFromMemoryImmediate(File.ReadAllBytes(path));
        }

        public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
        {
            try
            {
                var doc = JsonDocument.Parse(binary);
                return new AssetBundle { assets = doc.RootElement.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.Clone()) };
            }
            catch (JsonException e)
            {
                Debug.LogError("The asset bundle can't be loaded: " + e.Message);
                return null;
            }
        }

        /// <summary>Builds the named asset: an object of the class its "type" names, with the other keys as fields.</summary>
        public Object Load(string name)
        {
            JsonElement element;
            if (!assets.TryGetValue(name, out element)) return null;
            var type = Engine.FindType(element.GetProperty("type").GetString());
            if (type == null) return null;
            // A GameObject asset (a prefab in the bundle) names the scripts it carries.
            if (type == typeof(GameObject))
                return Engine.BuildTemplate(name, element.GetProperty("scripts").EnumerateArray().Select(e => e.GetString()));
            var asset = (Object)element.Deserialize(type, options);
            asset.name = name;
            return asset;
        }

        public Object Load(string name, Type type)
        {
            var asset = Load(name);
            return asset != null && type.IsInstanceOfType(asset) ? asset : null;
        }

        public void Unload(bool unloadAllLoadedObjects) { }

        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString,
        };
    }

    public class AndroidJavaClass : IDisposable
    {
        /// <summary>Every call made through an Android bridge class, as "class.method(arg,...)"; each is also logged.</summary>
        public static List<string> Calls = new List<string>();
        readonly string className;

        public AndroidJavaClass(string className) { this.className = className; }

        public void CallStatic(string methodName, params object[] args) { Record(methodName, args); }

        void Record(string methodName, object[] args)
        {
            string call = className + "." + methodName + "(" + string.Join(",", args) + ")";
            lock (Calls) Calls.Add(call);
            Debug.Log("Android: " + call);
        }

        public void Dispose() { }
    }
}
