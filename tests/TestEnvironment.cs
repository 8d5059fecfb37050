using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace ACE.Tests
{
    /// <summary>
    /// test.runsettings gives the test host its own HOME; it is emptied before any test runs.
    /// </summary>
    internal static class TestEnvironment
    {
        public static readonly string Home = Environment.GetEnvironmentVariable("HOME");

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Initialize()
        {
            Directory.CreateDirectory(Home);
            foreach (string folder in Directory.GetDirectories(Home))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A new empty folder under the test home.
        /// </summary>
        public static string NewFolder()
        {
            string path = Path.Combine(Home, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
