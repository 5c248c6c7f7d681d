/*
 * Custom entry point that hooks assembly resolution before starting the WPF application.
 * Referenced DLLs that the runtime cannot find are then loaded from resources embedded in this
 * executable. Satellite assemblies are looked up under a culture-named prefix.
 */
using System;
using System.Reflection;
using System.IO;

namespace IchigoLauncher
{
    public class Program
    {
        [STAThread]
        public static void Main()
        {
            // 及ぶ限りの努力は行っていますが、
            // それでもアセンブリが見つからなかった場合に呼ばれます
            System.AppDomain.CurrentDomain.AssemblyResolve += OnResolveAssembly;

            // The handler is attached before App.Main, so it is in place when the application's
            // first types load.
            App.Main();
        }

        // アセンブリの解決
        private static Assembly OnResolveAssembly(object sender, ResolveEventArgs args)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            AssemblyName assemblyName = new AssemblyName(args.Name);

            string path = assemblyName.Name + ".dll";
            if (assemblyName.CultureInfo.Equals(System.Globalization.CultureInfo.InvariantCulture) == false)
            {
                // For example, a request for Foo.resources with culture ja becomes
                // ja\Foo.resources.dll.
                path = String.Format(@"{0}\{1}", assemblyName.CultureInfo, path);
            }

            using (Stream stream = executingAssembly.GetManifestResourceStream(path))
            {
                // Returning null lets the runtime report the assembly as not found.
                if (stream == null)
                    return null;

                byte[] assemblyRawBytes = new byte[stream.Length];
                stream.Read(assemblyRawBytes, 0, assemblyRawBytes.Length);
                return Assembly.Load(assemblyRawBytes);
            }
        }
    }
}
