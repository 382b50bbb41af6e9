namespace Fdi.Ui.Web.Backend
{
 /// <summary>
 /// The one-time transaction ids the browser control hands to the UIP page; each admits one web request.
 /// </summary>
 public interface IWebRequestIdCollection
 {
  /// <summary>
  /// Registers an id for one later request.
  /// </summary>
  void Add(string id);
  /// <summary>
  /// Consumes an id; false when it was never added or is already used.
  /// </summary>
  bool Remove(string id);
 }
}
