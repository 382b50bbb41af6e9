using ZenbeFen.FdiDtm.UserInterface.ViewModel;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ZenbeFen.FdiDtm.UserInterface.EmbeddedWindowManagement
{
    public partial class HostFunctionView : UserControl, IGuiFunctionView
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the HostFunctionView class.
        /// </summary>
        public HostFunctionView()
        {
            InitializeComponent();
        }
        #endregion

        #region IGuiFunctionView Members

        /// <summary>
        /// Explicit implementation hands the logic this control's own dispatcher, so work queued
        /// through it runs on the thread that created the view.
        /// </summary>
        Dispatcher IGuiFunctionView.Dispatcher => Dispatcher;

        /// <summary>
        /// Lets the logic turn the view on or off.
        /// </summary>
        bool IGuiFunctionView.IsEnabled { get => IsEnabled; set => IsEnabled = value; }
        #endregion

    }
}
