namespace Fdi.Dtm.Ui
{
    /// <summary>
    /// Indicates that the marked class is a UIP activation class.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class UIPActivationClassAttribute : System.Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UIPActivationClassAttribute"/> class.
        /// </summary>
        public UIPActivationClassAttribute() : base() { }
    }
}
