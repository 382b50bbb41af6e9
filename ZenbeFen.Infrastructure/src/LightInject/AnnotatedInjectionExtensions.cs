namespace ZenbeFen.Infrastructure.LightInject
{
    using System.Reflection;
    using global::LightInject;

    /// <summary>
    /// Injection driven by <see cref="InjectAttribute"/>: only properties marked with it are injected.
    /// </summary>
    public static class AnnotatedInjectionExtensions
    {
        /// <summary>Constructor parameters are resolved by their type; [Inject] names no service, so no other choice is made.</summary>
        public static void EnableAnnotatedConstructorInjection(this ServiceContainer serviceContainer)
        {
            serviceContainer.ConstructorDependencySelector = new ConstructorDependencySelector();
        }

        /// <summary>Only properties marked with <see cref="InjectAttribute"/> are injected (not every settable property).</summary>
        public static void EnableAnnotatedPropertyInjection(this ServiceContainer serviceContainer)
        {
            serviceContainer.PropertyDependencySelector = new PropertyDependencySelector(new AnnotatedPropertySelector());
        }

        private sealed class AnnotatedPropertySelector : PropertySelector
        {
            protected override bool IsInjectable(PropertyInfo propertyInfo)
            {
                return base.IsInjectable(propertyInfo) && propertyInfo.IsDefined(typeof(InjectAttribute), true);
            }
        }
    }
}
