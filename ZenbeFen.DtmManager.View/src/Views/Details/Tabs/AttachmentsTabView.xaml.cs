using System.Windows.Controls;

namespace ZenbeFen.DtmManager.View.Views.Details.Tabs
{
    /// <summary>
    /// Device type attachments tab: the package's documents, opened with a click.
    /// </summary>
    internal partial class AttachmentsTabView : UserControl
    {
        public AttachmentsTabView()
        {
            InitializeComponent();
        }
    }
}
