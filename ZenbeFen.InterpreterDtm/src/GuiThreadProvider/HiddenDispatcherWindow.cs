/*
 * Moves requests that arrive over a named pipe onto the thread that owns a hidden native window.
 * When NamedPipeGuiThreadRequestReceiver raises GuiThreadRequestReceived, the window posts a
 * message, registered by name, to its own handle. Windows delivers that message to WndProc on the
 * window's thread, which calls the callback's GuiThreadCallback. When the receiver raises
 * ClientStopped, the window disposes itself and then runs the onDispose action supplied by its
 * owner. The owner must call CreateHandle after construction before posted requests can reach
 * WndProc.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ZenbeFen.InterpreterDtm.UserInterface.Interop;


namespace ZenbeFen.InterpreterDtm.GuiThreadProvider
{
    internal sealed class HiddenDispatcherWindow : NativeWindow, IDisposable
    {
        internal const string HiddenWindowCaption = "ZenbeFen.iDTM-FDI";

        internal const string 
            InternalExecuteMessageName = HiddenWindowCaption + ".InternalExecution";
        
        public HiddenDispatcherWindow(
                  IFdiDtmGuiThreadCallback guiThreadCallback, 
                  Action                   onDispose )
        {
            _GuiThreadCallback       = guiThreadCallback;
            // Read once here and handed to the receiver when it starts. Construction throws if
            // guiThreadCallback is null.
            var clientIdentifier = guiThreadCallback.GetClientIdentifier();
            
            // Registering by name yields the same message number for every caller that registers
            // this string; 0 means registration failed.
            _InternalExecuteMessageId = RegisterWindowMessage(InternalExecuteMessageName);

            _OnDispose = onDispose;

            _GuiThreadReceiver = new NamedPipeGuiThreadRequestReceiver();
            _GuiThreadReceiver.GuiThreadRequestReceived += OnGuiThreadReceiverOnGuiThreadRequestReceived;
            _GuiThreadReceiver.ClientStopped            += GuiThreadReceiverOnClientStopped;
            
            // The receiver starts before CreateHandle has run, so Handle stays zero until the
            // owner calls it.
            _GuiThreadReceiver.StartReceiver( clientIdentifier );
        }

        private void GuiThreadReceiverOnClientStopped( object sender, EventArgs eventArgs )
        {
            // Copied first because Dispose clears _OnDispose; the owner's action still runs after
            // the window has shut down.
            var onDispose = _OnDispose;
                
            this.Dispose();
                
            onDispose?.Invoke();
        }
        
        private void OnGuiThreadReceiverOnGuiThreadRequestReceived(object sender, GuiThreadRequestReceivedEventArgs eventArgs)
        {
            // Both message parameters are zero. PostMessage returns without waiting, and the
            // callback runs later, when the window's thread pumps messages.
            PostMessage(
                       new HandleRef( this, Handle ), 
                                      _InternalExecuteMessageId, 
                                      IntPtr.Zero, 
                                      IntPtr.Zero );
        }

        ~HiddenDispatcherWindow()
        {
            Dispose( false );
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }


        /// <summary>
        /// Events are unhooked before the receiver is disposed, so no late request or stop notice
        /// reaches this window. The finalizer path skips the receiver and the handle and only
        /// clears references.
        /// </summary>
        private void Dispose( bool disposing )
        {
            if( disposing )
            {
                var guiThreadReceiver = _GuiThreadReceiver;

                if( guiThreadReceiver != null )
                {
                    guiThreadReceiver.ClientStopped -= GuiThreadReceiverOnClientStopped;
                    guiThreadReceiver.GuiThreadRequestReceived -= OnGuiThreadReceiverOnGuiThreadRequestReceived;
                    guiThreadReceiver.Dispose();
                }

                this.DestroyHandle();
            }

            _OnDispose = null;
            _GuiThreadCallback = null;
            _GuiThreadReceiver = null;
        }

        public void CreateHandle()
        {
            // With no parent and no visible style set, the window stays hidden. It exists only to
            // receive posted messages on the thread that creates it.
            var createParams = new CreateParams
            {
                Caption     = HiddenWindowCaption,
                ClassStyle  = 0,
                ExStyle     = IntPtr.Zero.ToInt32(),
                Parent      = IntPtr.Zero,
                X = 100, Y = 100, Height = 100, Width = 100,
            };

            CreateHandle( createParams );
        }

        protected override void WndProc(ref Message m)
        {
            // The zero check keeps message 0 from being treated as a request when registration
            // failed; all other messages get the default handling.
            if( _InternalExecuteMessageId != 0 && m.Msg == _InternalExecuteMessageId )
            {
                _GuiThreadCallback?.GuiThreadCallback();
                
                return;
            }

            base.WndProc(ref m);
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int RegisterWindowMessage(string msg);

        [DllImport("user32.dll",CharSet = CharSet.Auto)]
        private static extern bool PostMessage( HandleRef hwnd, int msg, IntPtr wparam, IntPtr lparam );

        private readonly int                                  _InternalExecuteMessageId;
        private          IFdiDtmGuiThreadCallback             _GuiThreadCallback;
        private          NamedPipeGuiThreadRequestReceiver    _GuiThreadReceiver;
        private          Action                               _OnDispose;
    }
}
