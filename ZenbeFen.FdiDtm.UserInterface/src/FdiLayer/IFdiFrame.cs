namespace ZenbeFen.FdiDtm.UserInterface.FdiLayer
{
    /// <summary>
    /// Groups the frame contract with the DTM service marker so that one object can be registered
    /// for both.
    /// </summary>
    internal partial interface IFdiFrame : Fdi.Frame.IFrame, ZenbeFen.FdiDtm.Core.IDtmService
    {
    }
}
