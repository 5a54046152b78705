using System.Collections.Generic;

namespace Evritra.IdeaLife.Common
{
    /// <summary>
    /// Keeps data in memory for the life of the process.
    /// </summary>
    public static class CacheHelper
    {
        private static readonly Dictionary<string, object> cache = new Dictionary<string, object>();

        /// <summary>
        /// Gets the data cached under key, or the default of T when there is none.
        /// </summary>
        public static T GetData<T>(string key)
        {
            object value;
            return cache.TryGetValue(key, out value) ? (T)value : default(T);
        }

        /// <summary>
        /// Caches value under key, replacing what was there.
        /// </summary>
        public static void Add(string key, object value)
        {
            cache[key] = value;
        }
    }
}
