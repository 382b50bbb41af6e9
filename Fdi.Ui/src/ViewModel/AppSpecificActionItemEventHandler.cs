using Fdi.Dtm.Ui;

namespace Fdi.Ui.ViewModel
{
    /// <summary> Manages application action item actions. </summary>
    /// <param name="newActionItemSet"> Set of new action items. </param>
    public delegate void AppSpecificActionItemEventHandler(FdiList<ApplicationSpecificActionItem> newActionItemSet);
}
