// Stand-in for the Firebase realtime database and its .NET client: the data lives as JSON in this process's memory.
using System.Collections.Concurrent;
using System.Text.Json;

namespace Firebase.Database
{
    /// <summary>
    /// Keeps every node as JSON in one static in-memory dictionary, keyed by path.
    /// </summary>
    public class FirebaseObject<T>
    {
        public string Key { get; set; }
        public T Object { get; set; }
    }

    public class FirebaseClient(string path)
    {
        static readonly ConcurrentDictionary<string, string> data = new();
        static long pushed;

        public FirebaseClient Child(string name) => new(path + "/" + name);

        /// <summary>
        /// New keys here are counters, unlike Firebase push IDs.
        /// </summary>
        public Task PostAsync(object value) =>
            Task.FromResult(data[path + "/" + Interlocked.Increment(ref pushed).ToString("D12")] = JsonSerializer.Serialize(value));

        public Task<List<FirebaseObject<T>>> OnceAsync<T>() => Task.FromResult(data.Where(a => a.Key.StartsWith(path + "/"))
            .Select(a => new FirebaseObject<T> { Key = a.Key[(path.Length + 1)..], Object = JsonSerializer.Deserialize<T>(a.Value) }).ToList());

        public Task<T> OnceSingleAsync<T>() =>
            Task.FromResult(data.TryGetValue(path, out var json) ? JsonSerializer.Deserialize<T>(json) : default);

        public Task DeleteAsync() => Task.FromResult(data.TryRemove(path, out _));
    }
}
