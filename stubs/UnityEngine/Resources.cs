// Stand-in for UnityEngine.Resources: assets the host registered by path.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // Host side: what the editor's Resources folder would hold.
        public static void Register(string path, Object asset) => assets[path] = asset;

        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out var asset) ? asset as T : null;
    }
}
