using System.Collections.Generic;

namespace Fdi.Ui.Web.Backend
{
 /// <summary>
 /// Thread-safe set of one-time web request ids.
 /// </summary>
 public class WebRequestIdCollection : IWebRequestIdCollection
 {
  private readonly HashSet<string> _ids = new HashSet<string>();

  public void Add(string id)
  {
   lock (_ids)
   {
    _ids.Add(id);
   }
  }

  public bool Remove(string id)
  {
   lock (_ids)
   {
    return _ids.Remove(id);
   }
  }
 }
}
