using Fdi.DeviceAccess;
using Newtonsoft.Json;

namespace Fdi.Ui.Web.Backend.Models
{
 /// <summary>
 /// A successful reply carrying one value: {"data": ..., "state": Good}.
 /// </summary>
 public class DataWithErrorInfo<T> : BaseResponse
 {
  public DataWithErrorInfo(T data)
  {
   Data = data;
   State = StatusCode.Good;
  }

  [JsonProperty("data")]
  public T Data { get; }
 }
}
