namespace BrinoLin.Services.AbstractService
{
    /// <summary>
    /// A server of the BrinoLin component model: a service that executes what a component hands it.
    /// </summary>
    internal interface IAbstractServer
    {
    }
}
