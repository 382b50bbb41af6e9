using Fdi.DeviceAccess;
using Fdi.Ui.Web.Backend.Models;
using Microsoft.AspNetCore.Mvc;

namespace Fdi.Ui.Web.Backend.Controllers
{
 /// <summary>
 /// The message box services controller.
 /// </summary>
 [Route("uip/hostingservices/[controller]")]
 public class MessageBoxServicesController : UipControllerBase
 {
  #region Fields
  private readonly IMessageBoxService _messageBoxService;
  #endregion Fields
  #region Constructor
  /// <summary>
  /// Initializes a new instance of the <see cref="MessageBoxServicesController"/> class.
  /// </summary>
  /// <param name="messageBoxService">The message box service implementation.</param>
  /// <param name="uipHostTrace">The UIP trace service.</param>
  public MessageBoxServicesController(IMessageBoxService messageBoxService, Frame.ITrace uipHostTrace):
   base(uipHostTrace)
  {
   _messageBoxService = messageBoxService;
  }
  #endregion Constructor
  /// <summary>
  /// Shows the message box.
  /// </summary>
  /// <param name="messageBox">The message box.</param>
  /// <returns>
  /// A message box result object.
  /// </returns>
  [HttpPut("showmessagebox")]
  public IActionResult ShowMessageBox([FromBody] MessageBox messageBox)
  =>
   HandleErrors(() =>
   {
    // A missing button falls back to OK and a missing default result falls back to None, so a body
    // with only a message and caption still shows a box. The user's choice is wrapped with error
    // info.
    var result = new DataWithErrorInfo<MessageBoxResult>(_messageBoxService.ShowMessageBox(
     messageBox.Message,
     messageBox.Caption, 
     messageBox.MessageBoxButton ?? MessageBoxButton.OK,
     GetMessageBoxImageSetting(messageBox.AcknStyle),
     messageBox.MessageBoxResult ?? MessageBoxResult.None));
    return Ok(result);
   });

  /// <summary>
  /// Maps each acknowledge style to an icon. Null, and any value outside the three defined styles,
  /// both give no icon.
  /// </summary>
  private MessageBoxImage GetMessageBoxImageSetting(AcknStyle? acknStyle)
  {
   if (acknStyle == null)
    return MessageBoxImage.None;
   switch (acknStyle)
   {
    case AcknStyle.AcknStyleError:
     return MessageBoxImage.Error;

    case AcknStyle.AcknStyleWarning:
     return MessageBoxImage.Warning;

    case AcknStyle.AcknStyleInfo:
     return MessageBoxImage.Information;

    default:
     break;
   }
   return MessageBoxImage.None;
  }
 }
}
