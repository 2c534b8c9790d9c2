// Stand-in for the Unity engine: Resources (assets registered by the host) and SceneManager.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();
        static readonly Dictionary<string, Object> builtin = new Dictionary<string, Object>();
        /// <summary>Inactive root holding registered prefabs; like Unity's assets it survives PlayerLoop.Clear.</summary>
        internal static GameObject store;

        static string Normalize(string path) { return (path ?? "").Trim('/'); }

        /// <summary>
        /// Stand-in only: makes asset part of what LoadAll(path) returns (and LoadAll of any parent
        /// folder), replacing an asset of the same name registered there before. A GameObject is moved
        /// under an inactive store that PlayerLoop.Clear keeps, so references the game holds in static
        /// fields stay valid across scene loads, as Unity's assets do.
        /// </summary>
        public static void Register(string path, Object asset)
        {
            string p = Normalize(path);
            assets.RemoveAll(a => a.Key == p && a.Value.name == asset.name);
            assets.Add(new KeyValuePair<string, Object>(p, asset));
            var go = asset as GameObject;
            if (go == null) return;
            if (!store) { store = new GameObject("Resources"); store.SetActive(false); }
            go.transform.SetParent(store.transform, false);
        }

        /// <summary>The live assets registered under path or a folder below it, in registration order.</summary>
        public static Object[] LoadAll(string path)
        {
            string p = Normalize(path);
            return assets.FindAll(a => (p == "" || a.Key == p || a.Key.StartsWith(p + "/")) && a.Value)
                         .ConvertAll(a => a.Value).ToArray();
        }

        /// <summary>A blank asset of that type and name (the same one for every call).</summary>
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            Object o;
            string key = typeof(T).FullName + ":" + path;
            if (!builtin.TryGetValue(key, out o) || !o)
            {
                o = (Object)Activator.CreateInstance(typeof(T), true);
                o.name = path;
                builtin[key] = o;
            }
            return (T)o;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Stand-in only: the host's scene (re)loader, invoked by LoadScene.</summary>
        public static Action<string> loadRequested;

        public static void LoadScene(string sceneName)
        {
            if (loadRequested != null) loadRequested(sceneName);
            else Debug.LogWarning("SceneManager.LoadScene('" + sceneName + "'): no host loader is set");
        }
    }
}
