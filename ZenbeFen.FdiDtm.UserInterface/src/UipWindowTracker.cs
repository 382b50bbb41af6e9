using System.Collections.Generic;
using Fdi.Ui;

namespace ZenbeFen.FdiDtm.UserInterface
{
    /// <summary>
    /// Keeps the UIP windows of one GUI function that the UI engine reported open and not yet closed; a function
    /// with an open UIP may not close.
    /// </summary>
    internal sealed class UipWindowTracker
    {
        private readonly HashSet<IRemoteUipWindow> _OpenWindows = new HashSet<IRemoteUipWindow>();

        public void OpenWindow(IRemoteUipWindow uipWindow)
        {
            lock (_OpenWindows)
            {
                _OpenWindows.Add(uipWindow);
            }
        }

        public void CloseWindow(IRemoteUipWindow uipWindow)
        {
            lock (_OpenWindows)
            {
                _OpenWindows.Remove(uipWindow);
            }
        }

        public bool AnyWindowOpened()
        {
            lock (_OpenWindows)
            {
                return _OpenWindows.Count > 0;
            }
        }
    }
}
