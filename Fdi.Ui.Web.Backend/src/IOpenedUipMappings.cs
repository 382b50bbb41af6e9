namespace Fdi.Ui.Web.Backend
{
 /// <summary>
 /// An interface to manage a mapping between UIP web host identifiers
 /// of opened UIP user interfaces and FDI host UIP user interface identifiers.
 /// </summary>
 public interface IOpenedUipMappings
 {
  /// <summary>
  /// Adds an FDI host identifier of an opened UIP user interface to the mapping.
  /// </summary>
  /// <param name="fdiInvokeId">The FDI host invoke identifier.</param>
  /// <returns>UIP host identifier of an opened UIP user interface.</returns>
  uint AddOpendUip(InvokeId fdiInvokeId);
  /// <summary>
  /// Returns the corresponding FDI host identifier for a given UIP host identifier
  /// of an opened UIP user interface.
  /// </summary>
  /// <param name="uipHandle">The UIP host identifier of an opened UIP user interface.</param>
  /// <returns>The FDI host invoke identifier.</returns>
  InvokeId GetFdiInvokeId(uint uipHandle);
  /// <summary>
  /// Removes the specified UIP host identifier of an opened UIP user interface from the mapping.
  /// </summary>
  /// <param name="webUipHandle">The UIP host identifier of an opened UIP user interface.</param>
  void RemoveOpenedUip(uint webUipHandle);
 }
}
