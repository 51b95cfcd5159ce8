// Stand-in for Unity's Resources (engine not available here): returns what the start registered with EngineHost.Register.
using System;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (!EngineHost.s_resources.TryGetValue(path, out asset) || !asset) return null;
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
    }
}
