using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ZenbeFen.DtmManager.Environment.Modularity
{
    /// <summary>
    /// One assembly of the program, named by its file name beside the program (or a full path), whose composition
    /// roots and modules the bootstrapper takes.
    /// </summary>
    public class AssemblyCatalog
    {
        private readonly Lazy<Assembly> _Assembly;

        public AssemblyCatalog(string fileName)
        {
            FileName = fileName;
            _Assembly = new Lazy<Assembly>(() => Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName)));
        }

        public string FileName { get; }

        public Assembly Assembly => _Assembly.Value;

        /// <summary>
        /// The concrete classes of the assembly that implement T. Types that do not load here (e.g. a WPF class where
        /// WPF is missing) are passed by.
        /// </summary>
        public IEnumerable<Type> GetImplementations<T>()
        {
            Type[] types;
            try
            {
                types = Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            return types.Where(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t));
        }
    }
}
