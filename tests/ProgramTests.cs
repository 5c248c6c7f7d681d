/*
 * Calls Program's private static OnResolveAssembly handler by reflection and checks that it
 * returns the SharpDX assembly for its full name and null for an unknown name.
 */
using System;
using System.Reflection;

using Xunit;

namespace IchigoLauncher.Tests
{
    public class ProgramTests
    {
        private static Assembly Resolve(string name)
        {
            // Called as the AppDomain's AssemblyResolve event calls it.
            var method = typeof(Program).GetMethod("OnResolveAssembly", BindingFlags.NonPublic | BindingFlags.Static);
            return (Assembly)method.Invoke(null, new object[] { AppDomain.CurrentDomain, new ResolveEventArgs(name) });
        }

        [Fact]
        public void ResolvesEmbeddedDllsOnly()
        {
            var name = typeof(SharpDX.DXGI.Factory1).Assembly.FullName;

            Assert.Equal(name, Resolve(name).FullName);
            // An unknown name gives null rather than an exception.
            Assert.Null(Resolve("NotEmbedded, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"));
        }
    }
}
