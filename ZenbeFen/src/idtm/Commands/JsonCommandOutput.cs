/*
 * Wraps a JsonResult so that each ToString call serializes it anew to indented JSON with
 * Newtonsoft.Json.
 */
using ZenbeFen.idtm.JsonTypes;
using Newtonsoft.Json;

namespace ZenbeFen.idtm.Commands;


public class JsonCommandOutput : CommandOutput
{
    private readonly JsonResult _JsonResult;

    public JsonCommandOutput(JsonResult result)
    {
        this._JsonResult = result;
    }

    public override string ToString()
    {
        var json = JsonConvert.SerializeObject(this._JsonResult, Formatting.Indented);
        return json;
    }
}
