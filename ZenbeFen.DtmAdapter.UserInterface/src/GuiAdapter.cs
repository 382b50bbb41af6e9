/*
 * Hosts, in a COM-visible Windows Forms control, a WPF view supplied by a GuiFunctionManagerProxy.
 * The registration functions mark the class as a control and record its code base. The constructor
 * builds the ElementHost and fills it from the proxy. Init and PrepareToRelease forward to the
 * proxy, and Remove tears everything down, so it must be the last call.
 */
using System;
using System.AddIn.Pipeline;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.InterpreterDtm.UserInterface.Interop;
using Jigfdt.Fdt100;
using Microsoft.Win32;

namespace ZenbeFen.DtmAdapter.UserInterface
{
    [Guid("EAB52145-7B24-4FFB-BEED-40B6E1057007")]
    [ProgId("iDTM.FDIUICORE.1.8.101.0")]
    [ComVisible(true)]
    public class GuiAdapter : UserControl, IDtmActiveXControl, IFdiDtmUserControl
    {
        #region Registry

        [ComRegisterFunction]
        public static void RegisterClass(string key)
        {
            var subKey = new StringBuilder(key);
            // Keys arrive as full paths, so stripping the hive prefix makes them relative to
            // Registry.ClassesRoot; for example
            // HKEY_CLASSES_ROOT\CLSID\{EAB52145-7B24-4FFB-BEED-40B6E1057007} becomes
            // CLSID\{EAB52145-7B24-4FFB-BEED-40B6E1057007}.
            subKey.Replace(@"HKEY_CLASSES_ROOT\", "");

            // The key is opened writable; if it is missing, nothing is registered.
            var guidKey = Registry.ClassesRoot.OpenSubKey(subKey.ToString(), true);
            if (guidKey != null)
            {
                // An empty Control subkey is the COM marker for an ActiveX control.
                var categoryKey = guidKey.CreateSubKey("Control");
                categoryKey?.Close();

                var inproServerKey = guidKey.OpenSubKey("InprocServer32", true);
                if (inproServerKey != null)
                {
                    inproServerKey.SetValue("CodeBase", Assembly.GetExecutingAssembly().CodeBase);
                    inproServerKey.Close();
                }
                guidKey.Close();
            }
        }


        [ComUnregisterFunction]
        public static void UnregisterClass(string key)
        {
            var subKey = new StringBuilder(key);
            subKey.Replace(@"HKEY_CLASSES_ROOT\", "");

            var guidKey = Registry.ClassesRoot.OpenSubKey(subKey.ToString(), true);
            if (guidKey != null)
            {
                // Both deletes pass false, so an absent subkey raises no exception.
                guidKey.DeleteSubKey("Control", false);
                guidKey.DeleteSubKey("CodeBase", false);
                guidKey.Close();
            }

        }

        #endregion

        #region design time

        void InitializeComponent()
        {
            this.ElementHost = new System.Windows.Forms.Integration.ElementHost();
            this.SuspendLayout();
            // 
            // elementHost
            // 
            this.ElementHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ElementHost.Location = new System.Drawing.Point(0, 0);
            this.ElementHost.Name = "ElementHost";
            this.ElementHost.Size = new System.Drawing.Size(150, 150);
            this.ElementHost.TabIndex = 0;
            this.ElementHost.Text = "ElementHost";
            this.ElementHost.Child = null;
            // 
            // GuiAdapter
            // 
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.Controls.Add(this.ElementHost);
            this.Name = "GuiAdapter";
            this.ResumeLayout(false);
        }

        #endregion

        #region declaration

        System.Windows.Forms.Integration.ElementHost ElementHost;

        #endregion

        #region ctor

        public GuiAdapter()
        {
            // This must run first, because it creates ElementHost, which the constructor's last
            // line dereferences.
            InitializeComponent();

            GuiFunctionManager = GuiFunctionManagerProxy.Create();
            // The proxy's FunctionControl is an add-in contract, and the adapter converts it into
            // a WPF element that ElementHost can show.
            ElementHost.Child = FrameworkElementAdapters.ContractToViewAdapter(GuiFunctionManager.FunctionControl);
        }

        #endregion

        #region properties

        GuiFunctionManagerProxy GuiFunctionManager { get; set; }

        #endregion

        #region IDtmActiveXControl

        /// <summary>
        /// <see cref="IDtmActiveXControl"/>
        /// </summary>
        /// <param name="invokeId"><see cref="IDtmActiveXControl"/></param>
        /// <param name="functionCall"><see cref="IDtmActiveXControl"/></param>
        /// <param name="dtm"><see cref="IDtmActiveXControl"/></param>
        /// <returns><see cref="IDtmActiveXControl"/></returns>
        public bool Init(string invokeId, string functionCall, IDtm dtm)
        {
            Assembly.Load("log4net");
            // A dtm that is null or lacks IGuiMessageConnectorProvider gives a null connector,
            // which is passed on as is.
            IGuiMessageConnector guiMessageConnector = (dtm as IGuiMessageConnectorProvider)?.GetGuiMessageConnector();
            return GuiFunctionManager.DtmActiveXControlInit(invokeId, functionCall, guiMessageConnector);
        }


        /// <summary>
        /// <see cref="IDtmActiveXControl"/>
        /// </summary>
        /// <returns><see cref="IDtmActiveXControl"/></returns>
        public bool PrepareToRelease() => GuiFunctionManager.DtmActiveXControlPrepareToRelease();

        #endregion

        #region IFditDtmUserControl

        /// <summary>
        /// <see cref="IFdiDtmUserControl"/>
        /// </summary>
        public void Remove()
        {

            // The child is taken before detaching, so it can be disposed once it is no longer
            // hosted.
            var child = ElementHost.Child as IDisposable;
            ElementHost.Child = null;
            child?.Dispose();
            GuiFunctionManager.FdiDtmUserControlRemove();
            ElementHost.Dispose();
            ElementHost = null;
            var functionManager = GuiFunctionManager;
            GuiFunctionManager = null;
            // A local copy is captured because the property is already null; Release runs on the
            // thread pool, so Remove returns without waiting and its exceptions do not reach the
            // caller.
            Task.Run(() => functionManager.Release());

        }


        #endregion
    }
}
