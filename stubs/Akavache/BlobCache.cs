// Stand-in for Akavache: the in-memory IBlobCache with the calls the app makes, written from them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace Akavache
{
    public interface IBlobCache
    {
        /// <summary>The keys whose entries have not expired.</summary>
        IObservable<IEnumerable<string>> GetAllKeys();

        IObservable<object> Get(string key);

        IObservable<System.Reactive.Unit> Insert(string key, object value, DateTimeOffset? absoluteExpiration);
    }

    public static class BlobCache
    {
        public static string ApplicationName { get; set; }

        public static IBlobCache InMemory { get; } = new InMemoryBlobCache();
    }

    public class InMemoryBlobCache : IBlobCache
    {
        private readonly Dictionary<string, (object Value, DateTimeOffset? Expiry)> entries = new Dictionary<string, (object, DateTimeOffset?)>();

        private bool IsLive((object Value, DateTimeOffset? Expiry) entry) => entry.Expiry == null || entry.Expiry > DateTimeOffset.Now;

        public IObservable<IEnumerable<string>> GetAllKeys()
        {
            lock (entries)
                return Observable.Return(entries.Where(x => IsLive(x.Value)).Select(x => x.Key).ToList().AsEnumerable());
        }

        public IObservable<object> Get(string key)
        {
            lock (entries)
            {
                if (entries.TryGetValue(key, out var entry) && IsLive(entry))
                    return Observable.Return(entry.Value);
                return Observable.Throw<object>(new KeyNotFoundException($"The given key '{key}' was not present in the cache."));
            }
        }

        public IObservable<System.Reactive.Unit> Insert(string key, object value, DateTimeOffset? absoluteExpiration)
        {
            lock (entries)
                entries[key] = (value, absoluteExpiration);
            return Observable.Return(System.Reactive.Unit.Default);
        }
    }

    public static class JsonSerializationMixin
    {
        public static IObservable<T> GetObject<T>(this IBlobCache blobCache, string key)
            => blobCache.Get(key).Select(x => (T)x);

        /// <summary>
        /// Stores the object itself with no JSON step, unlike Akavache, which serializes it;
        /// GetObject then casts it back, so later changes to the object show in what is read.
        /// </summary>
        public static IObservable<System.Reactive.Unit> InsertObject<T>(this IBlobCache blobCache, string key, T value, TimeSpan expiration)
            => blobCache.Insert(key, value, DateTimeOffset.Now + expiration);
    }
}
