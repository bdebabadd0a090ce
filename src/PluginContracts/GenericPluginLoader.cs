using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace PluginContracts
{
    /// <summary>
    /// Loads every assembly (*.dll) of a folder and creates one instance, with its parameterless
    /// constructor, of each public non-abstract type in them that implements T.
    /// </summary>
    public static class GenericPluginLoader<T>
    {
        public static ICollection<T> LoadPlugins(string path)
        {
            List<T> plugins = new List<T>();

            if (!Directory.Exists(path))
            {
                return plugins;
            }

            foreach (string dllFile in Directory.GetFiles(path, "*.dll"))
            {
                foreach (Type type in _GetTypes(Assembly.LoadFrom(dllFile)))
                {
                    if (type != null && type.IsPublic && !type.IsAbstract && typeof(T).IsAssignableFrom(type))
                    {
                        plugins.Add((T)Activator.CreateInstance(type));
                    }
                }
            }

            return plugins;
        }

        /// <summary>
        /// A type that cannot be loaded (e.g. one needing a library missing here) is left out
        /// (null) instead of hiding the others.
        /// </summary>
        private static Type[] _GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types;
            }
        }
    }
}
