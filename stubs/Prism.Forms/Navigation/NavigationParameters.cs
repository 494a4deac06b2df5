// Stand-in for Prism (Prism.Navigation parameters), written for this app from its callers.
using System;
using System.Collections.Generic;
using Prism.Common;

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);
        T GetValue<T>(string key);
        bool TryGetValue<T>(string key, out T value);
    }

    public class NavigationParameters : ParametersBase, INavigationParameters
    {
    }

    public enum NavigationMode
    {
        Back,
        New
    }

    /// <summary>Key under which the navigation service stores the NavigationMode (tests may add it themselves).</summary>
    public static class KnownInternalParameters
    {
        public const string NavigationMode = "__NavigationMode";
    }

    public static class INavigationParametersExtensions
    {
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters)
            => parameters.TryGetValue(KnownInternalParameters.NavigationMode, out NavigationMode mode)
                ? mode : throw new ArgumentNullException(nameof(parameters), "NavigationMode is not available");
    }
}
