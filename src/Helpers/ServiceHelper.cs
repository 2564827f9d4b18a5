/*
 * Holds a process-wide service provider set by Initialize and resolves services from it, so
 * GetService needs Initialize to be called first.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace ZenvoLix.Helpers
{
    public static class ServiceHelper
    {
        public static IServiceProvider Services { get; private set; }

        public static void Initialize(IServiceProvider serviceProvider)
        {
            Services = serviceProvider;
        }

        public static T GetService<T>() => Services.GetService<T>();
    }
}
