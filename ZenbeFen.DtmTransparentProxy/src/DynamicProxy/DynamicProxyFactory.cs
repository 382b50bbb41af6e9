/*
 * Compiles an in-memory assembly for each distinct supported-interfaces value and caches it. The
 * source is two embedded resource files plus the two interface declarations generated by
 * CodeOptInterfaces. Proxy objects are created by calling a static parameterless Create through
 * reflection on fixed type names inside that assembly. The static constructor sets those names,
 * the cache and its lock, and hooks AssemblyResolve so references from the compiled code map back
 * to the assemblies already loaded. Compilation errors surface as InvalidOperationException
 * carrying every diagnostic.
 */
namespace ZenbeFen.DtmTransparentProxy.DynamicProxy
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Reflection;
    using System.Text;
    using Microsoft.CSharp;

    public static class DynamicProxyFactory
    {
        // name of compiled class implementing the 'IDTM' interface
        private static readonly string DynamicDTMProxyClass;

        // name of the compiled class implementing the 'IFdtCommunicationChannel' interface
        private static readonly string DynamicCommunicationChannelProxyClass;

        // lock object for 'CompiledDynamicAssemblies'
        private static readonly object CompiledDynamicAssembliesSyncObject;

        // holds all dynamically compiled assemblies 
        private static readonly Dictionary<string, Assembly> CompiledDynamicAssemblies;

        // .net assemblies to be used
        private static class Assemblies
        {
            /// <summary>
            /// Location supplies the compiler references and FullName is matched in the resolve
            /// handler, so both uses point at the same loaded files.
            /// </summary>
            public static readonly Assembly DTMTransparentProxy = typeof(DTMTransparentProxy).Assembly;
            public static readonly Assembly Jigfdt = typeof(Jigfdt.Fdt100.IDtm).Assembly;
            public static readonly Assembly log4net = typeof(log4net.ILog).Assembly;
            public static readonly Assembly UserInterfaceInterop = typeof(ZenbeFen.InterpreterDtm.UserInterface.Interop.IGuiMessageConnectorProvider).Assembly;
        }

        static DynamicProxyFactory()
        {
            CompiledDynamicAssembliesSyncObject = new object();
            CompiledDynamicAssemblies = new Dictionary<string, Assembly>();

            string customNamespace =typeof(DynamicProxyFactory).Namespace;
 
            DynamicDTMProxyClass = customNamespace +  ".DynamicDTMTransparentProxy";
            DynamicCommunicationChannelProxyClass = customNamespace + ".DynamicCommunicationChannelProxy";
            // Registered once per AppDomain, because it runs in the type's static constructor.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        public static IDynamicProxyCommunicationChannel CreateChannelDynamicProxy(string supFDT12Supported)
        {
            // The object Create returns must implement the target interface, or the cast throws
            // InvalidCastException.
            return (IDynamicProxyCommunicationChannel)GetDynamicAssembly(supFDT12Supported)
                                                .GetType(DynamicCommunicationChannelProxyClass)
                                                .GetMethod("Create")
                                                .Invoke(null, null);
        }

        public static IDynamicProxyInterface CreateTransparentDynamicProxy(string supFDT12Supported)
        {
            return (IDynamicProxyInterface)GetDynamicAssembly(supFDT12Supported)
                                                .GetType(DynamicDTMProxyClass)
                                                .GetMethod("Create")
                                                .Invoke(null, null);
        }

        /// <summary>
        /// The lock covers only the lookup and the insert, not the compilation, so two threads can
        /// compile the same key at once; the second to finish then returns the assembly already stored.
        /// </summary>
        private static Assembly GetDynamicAssembly(string supFDT12Supported)
        {
            Assembly dynamicAssembly = null;
            // Callers whose lists normalize to the same key share one compiled assembly.
            string key = GetKey(supFDT12Supported);

            lock (CompiledDynamicAssembliesSyncObject)
            {
                if (CompiledDynamicAssemblies.ContainsKey(key))
                {
                    dynamicAssembly = CompiledDynamicAssemblies[key];
                }
            }

            // Compilation runs outside the lock so a slow compile does not block lookups for other
            // keys.
            if (dynamicAssembly == null)
            {
                CodeOptInterfaces optional = new CodeOptInterfaces(CodeOptInterfaces.InterfaceName.IFDT12Optional,
                                                                   supFDT12Supported);
                CodeOptInterfaces optionalChannel = new CodeOptInterfaces(CodeOptInterfaces.InterfaceName.IFDT12ChannelOptional,
                                                                          supFDT12Supported);

                // All four sources go into one assembly, so the resource code can use the
                // generated IFDT12Optional and IFDT12ChannelOptional interfaces.
                dynamicAssembly = Compile(new string[] { GetCodeFromResource("DynamicDTMTransparentProxy.cs"),
                                                         GetCodeFromResource("DynamicCommunicationChannelProxy.cs"),
                                                         optional.Code,
                                                         optionalChannel.Code });

                lock (CompiledDynamicAssembliesSyncObject)
                {
                    // When another thread stored this key first, its assembly is returned, so
                    // every caller gets one Assembly instance per key.
                    if (CompiledDynamicAssemblies.ContainsKey(key))
                    {
                        dynamicAssembly = CompiledDynamicAssemblies[key];
                    }
                    else
                    {
                        CompiledDynamicAssemblies.Add(key, dynamicAssembly);
                    }
                }
            }
            return dynamicAssembly;
        }

        private static string GetKey(string supFDT12Supported)
        {
            string key;

            // Null and empty get separate keys because CodeOptInterfaces uses the defaults for
            // null but selects nothing for an empty string.
            if (supFDT12Supported == null)
            {
                // default
                key = "default";
            }
            else if(supFDT12Supported == string.Empty)
            {
                // empty
                key = "empty";
            }
            else
            {
                // Only the outer whitespace is trimmed, so "a; b" and "a;b" give different keys.
                // Lowercasing and sorting make case and order irrelevant: " IDtmChannel;IDtm2"
                // becomes "idtm2;idtmchannel".
                string[] interfaces = supFDT12Supported.Trim()
                                                       .ToLower()
                                                       .Split(';');
                Array.Sort(interfaces);
                string composite = string.Empty;

                foreach (string intf in interfaces)
                {
                    composite = (composite == string.Empty ? intf : composite + ";" + intf);
                }

                key = composite;
            }
            return key;
        }

        public static Assembly Compile(string[] code)
        {
            CodeDomProvider cs = new CSharpCodeProvider();
            CompilerParameters cp = new CompilerParameters();

            // For DTM proxy
            cp.GenerateInMemory = true;
            cp.GenerateExecutable = false;
            cp.TreatWarningsAsErrors = false;   // DR 31883
            // Warnings stay non-fatal, so only real errors reach the exception below.
            cp.WarningLevel = 2;
            StringCollection references = cp.ReferencedAssemblies;

            references.Add("System.dll");
            references.Add("System.Data.dll");
            references.Add("System.Drawing.dll");
            references.Add("System.Windows.Forms.dll");
            references.Add("System.Xml.dll");

            // Full paths of the loaded assemblies let the generated code compile against the same
            // Jigfdt, log4net, UI interop and proxy types.
            references.Add(Assemblies.Jigfdt.Location);
            references.Add(Assemblies.log4net.Location);
            references.Add(Assemblies.UserInterfaceInterop.Location);
            references.Add(Assemblies.DTMTransparentProxy.Location);

            // Invoke compilation
            ICodeCompiler provider = cs.CreateCompiler();
            CompilerResults cr = provider.CompileAssemblyFromSourceBatch(cp, code);

            // Warnings appear in the message only when at least one error is also present.
            if (cr.Errors.HasErrors)
            {
                StringBuilder error = new StringBuilder();

                foreach (CompilerError err in cr.Errors)
                {
                    // Each diagnostic produces one line such as "file(12)error: CS0103: text".
                    error.AppendFormat("{0}({1})", err.FileName, err.Line);
                    error.AppendFormat("{0}: ", err.IsWarning ? "warning" : "error");
                    error.AppendFormat("{0}: {1}", err.ErrorNumber, err.ErrorText);
                    error.Append(Environment.NewLine);
                }

                throw new InvalidOperationException(error.ToString());
            }

            // Return the assembly
            return cr.CompiledAssembly;
        }
        public static string GetCodeFromResource(string resourceName)
        {
            // complete resource name: [projectName].[folder name].[file name]
            resourceName = typeof(DynamicProxyFactory).Namespace + "." + resourceName;
            using (System.IO.Stream input = Assemblies.DTMTransparentProxy.GetManifestResourceStream(resourceName))
            {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(input))
                {
                    return reader.ReadToEnd();
                }
            }
        }
        /// <summary>
        /// Matches the requested full display name exactly against the four known assemblies. It
        /// returns null for any other name, so other resolvers or the normal load failure still
        /// apply.
        /// </summary>
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly mine = Assemblies.DTMTransparentProxy;
            if (args.Name == mine.FullName)
            {
                return mine;
            }

            mine = Assemblies.Jigfdt;
            if (args.Name == mine.FullName)
            {
                return mine;
            }

            mine = Assemblies.log4net;
            if (args.Name == mine.FullName)
            {
                return mine;
            }

            mine = Assemblies.UserInterfaceInterop;
            if (args.Name == mine.FullName)
            {
                return mine;
            }
            
            return null;
        }
    }
}
