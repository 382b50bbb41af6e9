/*
 * Keeps one list of pending device windows for each DTM instance, creating each manager on first
 * request and caching it in a static dictionary. Callers record a window with PushWindow and later
 * take it back out by window id or by function id. The static lock guards the dictionary and each
 * manager's own lock guards its list, so finding and removing a window happen together.
 */
namespace ZenbeFen.FdiDtm.UserInterface.FdiLayer {
    #region

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using ZenbeFen.FdiDtm.Core;
    using ZenbeFen.FdiDtm.FunctionManagement;

    using Fdi.Ui;

    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

    using JetBrains.Annotations;

    #endregion

    internal sealed class DeviceWindowManager {

        #region Static Fields

        private static readonly object DeviceWindowManagerInstancesSyncObject = new object();

        private static readonly Dictionary<DtmInstanceId, DeviceWindowManager> DeviceWindowManagerInstances =
            new Dictionary<DtmInstanceId, DeviceWindowManager>();

        #endregion

        #region Fields

        private readonly List<DeviceWindow> _DeviceWindows;

        #endregion

        #region Fields

        private readonly object _SyncObject;

        #endregion

        #region Constructors and Destructors

        private DeviceWindowManager() {
            this._SyncObject = new object();
            this._DeviceWindows = new List<DeviceWindow>();
        }

        #endregion

        #region Public Methods and Operators

        public static DeviceWindowManager GetInstance(DtmInstanceId dtmInstanceId) {
            lock (DeviceWindowManagerInstancesSyncObject) {
                // Lookup and insert run under the same lock, so concurrent callers with the same
                // id always get the same manager.
                if (!DeviceWindowManagerInstances.TryGetValue(dtmInstanceId, out var deviceWindowManager)) {
                    deviceWindowManager = new DeviceWindowManager();
                    DeviceWindowManagerInstances[dtmInstanceId] = deviceWindowManager;
                }
                return deviceWindowManager;
            }
        }

        [NotNull]
        public DeviceWindow PopWindow(Guid windowId) {
            lock (this._SyncObject) {
                // First throws InvalidOperationException when no window has this id, and the list
                // is left unchanged.
                var window = this._DeviceWindows.First(w => w.WindowId == windowId);
                this._DeviceWindows.Remove(window);
                return window;
            }
        }

        [CanBeNull]
        public DeviceWindow PopWindow(int functionId) {
            lock (this._SyncObject) {
                // When no window matches, FirstOrDefault gives null, Remove(null) finds nothing to
                // remove, and null is returned. With several windows for one function, the
                // earliest added is taken.
                var window = this._DeviceWindows.FirstOrDefault(w => w.Function.Id == functionId);
                this._DeviceWindows.Remove(window);
                return window;
            }
        }

        public void PushWindow(
             Guid windowId,
             UiEngineWindowType windowType,
             DtmOperation context,
             DtmFunctionInfo function,
             EditContext parentEditContext,
             UidLayoutSettings layoutSettings,
             IPendingActionControl pendingActionControl = null) {
            // The window is built outside the lock because only the list change needs protection.
            var deviceWindow = new DeviceWindow(
                windowId,
                windowType,
                context,
                function,
                parentEditContext,
                layoutSettings,
                pendingActionControl);

            lock (this._SyncObject) {
                this._DeviceWindows.Add(deviceWindow);
            }
        }

        #endregion
    }
}
