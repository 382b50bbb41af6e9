namespace ZenbeFen.Infrastructure.LightInject
{
    using System;
    using System.Reflection;
    using global::LightInject;

    /// <summary>
    /// A composition-root type extractor that finds none: a container using it registers only what its owner
    /// registers and never scans assemblies for composition roots.
    /// </summary>
    public sealed class EmptyCompositionRootTypeExtractor : ITypeExtractor
    {
        public Type[] Execute(Assembly assembly)
        {
            return Type.EmptyTypes;
        }
    }
}
