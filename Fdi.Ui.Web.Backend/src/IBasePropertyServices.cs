using System;

namespace Fdi.Ui.Web.Backend
{
 /// <summary>
 /// An interface to provide some UIP host properties.
 /// </summary>
 public interface IBasePropertyServices
 {
  /// <summary>
  /// The version of the UIP host application.
  /// </summary>
  Version Version { get; }
  /// <summary>
  /// The online access to devices is available indicator.
  /// </summary>
  bool OnlineAccessAvailable { get; }
 }
}
