// Stands for the OWIN surface the configurator's startup calls: Owin's IAppBuilder (Owin.dll),
// Microsoft.Owin's AppBuilder and Map, and SignalR's RunSignalR. The builder records its middleware and
// mapped branches; nothing serves them over HTTP.
using System;
using System.Collections.Generic;
using Microsoft.AspNet.SignalR;

namespace Owin
{
    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }
        IAppBuilder Use(object middleware, params object[] args);
        IAppBuilder New();
    }

    public static class MapExtensions
    {
        public const string BranchesKey = "owin.Branches";

        /// <summary>Builds a branch of the pipeline for requests under pathMatch.</summary>
        public static IAppBuilder Map(this IAppBuilder app, string pathMatch, Action<IAppBuilder> configuration)
        {
            if (pathMatch == null || (pathMatch.Length > 0 && pathMatch[0] != '/') || pathMatch.EndsWith("/"))
                throw new ArgumentException("The path must start with '/' and not end with '/'.", nameof(pathMatch));
            IAppBuilder branch = app.New();
            configuration(branch);
            if (!app.Properties.TryGetValue(BranchesKey, out var branches))
                app.Properties[BranchesKey] = branches = new Dictionary<string, IAppBuilder>(StringComparer.OrdinalIgnoreCase);
            ((IDictionary<string, IAppBuilder>)branches)[pathMatch] = branch;
            return app;
        }
    }

    public static class OwinExtensions
    {
        /// <summary>Adds the SignalR hub dispatcher, with its configuration, at the end of the pipeline.</summary>
        public static void RunSignalR(this IAppBuilder builder, HubConfiguration configuration)
        {
            builder.Use(typeof(HubConfiguration), configuration ?? new HubConfiguration());
        }
    }
}

namespace Microsoft.Owin
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class OwinStartupAttribute : Attribute
    {
        public OwinStartupAttribute(Type startupType) { StartupType = startupType; }
        public Type StartupType { get; }
    }
}

namespace Microsoft.Owin.Builder
{
    public class AppBuilder : global::Owin.IAppBuilder
    {
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
        public IList<KeyValuePair<object, object[]>> Middleware { get; } = new List<KeyValuePair<object, object[]>>();

        public global::Owin.IAppBuilder Use(object middleware, params object[] args)
        {
            Middleware.Add(new KeyValuePair<object, object[]>(middleware, args));
            return this;
        }

        public global::Owin.IAppBuilder New() => new AppBuilder();
    }
}
