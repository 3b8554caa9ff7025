// Stand-in for Sytazo.Composition: the process-wide container. Set registers a lazy singleton: the
// factory runs once, on the first Get, and every Get returns that one instance.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Sytazo.Composition
{
    public class Container
    {
        private readonly ConcurrentDictionary<Type, Lazy<object?>> _registrations = new();
        private readonly ConcurrentDictionary<Type, TaskCompletionSource> _registered = new();

        public static Container Current { get; set; } = new();

        public void Set<T>(Func<T> factory)
        {
            _registrations[typeof(T)] = new Lazy<object?>(() => factory());
            Registered(typeof(T)).TrySetResult();
        }

        public T Get<T>()
        {
            if (_registrations.TryGetValue(typeof(T), out var lazy))
            {
                return (T)lazy.Value!;
            }

            throw new InvalidOperationException($"{typeof(T).FullName} is not registered in the container.");
        }

        /// <summary>
        /// Completes once <typeparamref name="T"/> is registered.
        /// </summary>
        public async Task<T> GetAsync<T>()
        {
            await Registered(typeof(T)).Task.ConfigureAwait(false);
            return Get<T>();
        }

        private TaskCompletionSource Registered(Type type)
            => _registered.GetOrAdd(type, _ => new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously));
    }
}
