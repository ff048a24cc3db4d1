using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

namespace Game.Tests.Support
{
    /// <summary>
    /// The game keeps its state in statics, so each test runs in a fresh load context: the game, the
    /// stand-ins, the Player and this assembly are loaded anew, and the test body runs there.
    /// </summary>
    public static class Isolated
    {
        /// <summary>The data folder of the device the test's bodies start on (Start.Boot reads it).</summary>
        public const string DataFolderKey = "Game.Tests.DataFolder";

        private static readonly string[] Fresh = { "Game", "Stubs", "Player", "Game.Tests", "DotNetZip" };

        private sealed class Context : AssemblyLoadContext
        {
            private readonly string folder;

            public Context(string folder) : base("test", isCollectible: true)
            {
                this.folder = folder;
            }

            protected override Assembly Load(AssemblyName name)
            {
                string path = Path.Combine(folder, name.Name + ".dll");
                return Array.IndexOf(Fresh, name.Name) >= 0 && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }

        /// <summary>
        /// Runs the static methods of the type one after another, each in a fresh context: starts of one device, on a
        /// data folder of the test's own. Their exceptions come out as they are.
        /// </summary>
        public static void Run(Type type, params string[] methods)
        {
            AppContext.SetData(DataFolderKey, Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
            foreach (string method in methods)
            {
                RunOne(type, method);
            }
        }

        private static void RunOne(Type type, string method)
        {
            string folder = Path.GetDirectoryName(typeof(Isolated).Assembly.Location);
            var context = new Context(folder);
            try
            {
                using (context.EnterContextualReflection())
                {
                    Assembly tests = context.LoadFromAssemblyName(new AssemblyName(type.Assembly.GetName().Name));
                    MethodInfo body = tests.GetType(type.FullName, true).GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                    try
                    {
                        body.Invoke(null, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }
            finally
            {
                ForgetFormatterTypes();
                context.Unload();
            }
        }

        /// <summary>
        /// BinaryFormatter (loaded once, in the default context) caches the types it resolved, some by name, for
        /// the whole process; emptied after each test so the next context's ghosts and saves resolve to its own types.
        /// </summary>
        private static void ForgetFormatterTypes()
        {
            foreach (Type type in typeof(System.Runtime.Serialization.Formatters.Binary.BinaryFormatter).Assembly.GetTypes())
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!field.IsLiteral && typeof(System.Collections.IDictionary).IsAssignableFrom(field.FieldType))
                    {
                        (field.GetValue(null) as System.Collections.IDictionary)?.Clear();
                    }
                }
            }
        }
    }
}
