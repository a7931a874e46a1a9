/*
 * Maps each type to a lazily built object: Register stores a factory, and the first Resolve for
 * that type runs it, with later calls returning that same instance.
 */
using System;
using System.Collections.Generic;

namespace FenleRen.Services
{
    public static class ServiceContainer
    {
        private static readonly Dictionary<Type, Lazy<object>> services = new Dictionary<Type, Lazy<object>>();

        /// <summary>
        /// Registering a type again replaces the earlier entry, even one already built.
        /// </summary>
        public static void Register<T>(Func<T> function) =>
            services[typeof(T)] = new Lazy<object>(() => function());

        public static T Resolve<T>() => (T)Resolve(typeof(T));

        public static object Resolve(Type type)
        {
            if (services.TryGetValue(type, out Lazy<object> service))
            {
                return service.Value;
            }
            else
            {
                // An unregistered type throws instead of returning null.
                throw new KeyNotFoundException($"Service not found for type '{type}'");
            }
        }
    }
}
