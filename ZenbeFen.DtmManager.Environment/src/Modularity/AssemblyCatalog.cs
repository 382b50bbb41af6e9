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
        /// The concrete classes of the assembly that implement T.
        /// </summary>
        public IEnumerable<Type> GetImplementations<T>()
        {
            return Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t));
        }
    }
}
