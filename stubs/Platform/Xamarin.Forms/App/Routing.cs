// Stand-in for Xamarin.Forms (Routing, ShellNavigationState, QueryPropertyAttribute, IQueryAttributable): the global
// routes of Shell (route -> page type, created on navigation) and the query parameters handed to the page.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>
    /// Xamarin.Forms' Routing also has the Route attached property, GetRoute/SetRoute and a
    /// RegisterRoute overload taking a RouteFactory; this stub has none of them. Here a route can
    /// only name a type built through its parameterless constructor.
    /// </summary>
    public static class Routing
    {
        static readonly Dictionary<string, Type> routes = new Dictionary<string, Type>();
        static readonly ConditionalWeakTable<Page, string> pageRoutes = new ConditionalWeakTable<Page, string>();

        public static void RegisterRoute(string route, Type type)
        {
            if (string.IsNullOrWhiteSpace(route)) throw new ArgumentNullException(nameof(route), "Route cannot be an empty string");
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (routes.TryGetValue(route, out var existing) && existing != type) throw new ArgumentException($"Duplicated Route: \"{route}\"");
            routes[route] = type;
        }

        public static void UnRegisterRoute(string route) => routes.Remove(route);

        internal static bool IsRegistered(string route) => routes.ContainsKey(route);

        internal static Page Create(string route)
        {
            if (!routes.TryGetValue(route, out var type)) throw new ArgumentException($"unable to figure out route for: {route}");
            var page = Activator.CreateInstance(type) as Page ?? throw new InvalidOperationException($"Route {route} does not make a Page ({type})");
            pageRoutes.AddOrUpdate(page, route);
            return page;
        }

        internal static string RouteOf(Page page) => pageRoutes.TryGetValue(page, out var r) ? r : page.GetType().Name;
    }

    public class ShellNavigationState
    {
        public ShellNavigationState() : this("") { }
        public ShellNavigationState(string location) { Text = location ?? ""; }
        public ShellNavigationState(Uri location) : this(location?.OriginalString) { }

        internal string Text { get; }
        public Uri Location => new Uri(Text, UriKind.Relative);

        public static implicit operator ShellNavigationState(string value) => new ShellNavigationState(value);
        public static implicit operator ShellNavigationState(Uri uri) => new ShellNavigationState(uri);

        public override string ToString() => Text;
    }

    public interface IQueryAttributable
    {
        void ApplyQueryAttributes(IDictionary<string, string> query);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class QueryPropertyAttribute : Attribute
    {
        public QueryPropertyAttribute(string name, string queryId) { Name = name; QueryId = queryId; }
        public string Name { get; }
        public string QueryId { get; }
    }

    internal static class ShellQuery
    {
        // "a=1&b=2" -> {a:1, b:2}; values stay as written in the route (the app decodes them).
        public static Dictionary<string, string> Parse(string query)
        {
            var result = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(query)) return result;
            foreach (var pair in query.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                if (eq < 0) result[pair] = "";
                else result[pair.Substring(0, eq)] = pair.Substring(eq + 1);
            }
            return result;
        }

        // As Xamarin.Forms does: the page, then its BindingContext (view model), get IQueryAttributable and [QueryProperty].
        public static void Apply(object target, IDictionary<string, string> query, bool toContext = true)
        {
            if (target == null || query.Count == 0) return;
            if (target is IQueryAttributable qa) qa.ApplyQueryAttributes(new Dictionary<string, string>(query));
            foreach (var attr in target.GetType().GetCustomAttributes<QueryPropertyAttribute>(true))
            {
                if (!query.TryGetValue(attr.QueryId, out var value)) continue;
                PropertyInfo prop = null;
                for (var t = target.GetType(); t != null && prop == null; t = t.BaseType)
                    prop = t.GetProperty(attr.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (prop == null || !prop.CanWrite || prop.SetMethod == null || !prop.SetMethod.IsPublic) continue;
                prop.SetValue(target, prop.PropertyType == typeof(string) ? value : ValueConversion.Convert(value, prop.PropertyType));
            }
            if (toContext && target is BindableObject bo && bo.BindingContext != null && !ReferenceEquals(bo.BindingContext, target))
                Apply(bo.BindingContext, query, false);
        }
    }
}
