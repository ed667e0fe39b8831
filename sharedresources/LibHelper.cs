using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace com.milato.sharedresources
{
    public static class LibHelper
    {
        /// <summary>
        /// "Name,Major.Minor.Build,Revision": callers split at ',' and read parts 1 and 2.
        /// </summary>
        public static string GetAssemblyVersion(Assembly assembly)
        {
            AssemblyName name = assembly.GetName();
            return name.Name + "," + name.Version.Major + "." + name.Version.Minor + "." + name.Version.Build + "," + name.Version.Revision;
        }

        /// <summary>
        /// Folder of the assembly that calls (inside an Office host there is no entry assembly).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetProgPath()
        {
            return Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
        }
    }
}
