namespace ZenbeFen.Infrastructure.LightInject
{
    using System;

    /// <summary>
    /// Marks a constructor parameter or property whose value the container injects.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class InjectAttribute : Attribute
    {
    }
}
