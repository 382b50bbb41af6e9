namespace Fdi.Dtm.Ui
{
    /// <summary>
    /// Represents the method that will be called when it is required to close the user interface.
    /// </summary>
    public delegate void CloseMeRequestHandler();
}
