/*
 * Adapts positional object-array calls to typed LifetimeManager methods. Each method reads its
 * arguments from parameters by index, casts them to the expected type and forwards them. It
 * returns the manager's result, or null where the manager call yields nothing. The proxy keeps no
 * state beyond the wrapped manager, so the only call order is whatever the manager itself needs.
 */
using System.Runtime.InteropServices;

namespace ZenbeFen.DtmAdapter.Managers.LifetimeManagement.SignalProxy
{
    internal sealed class LifetimeManagerTypeProxy
    {
        private readonly LifetimeManager _LifetimeManager;

        public LifetimeManagerTypeProxy(LifetimeManager lifetimeManager)
        {
            _LifetimeManager = lifetimeManager;
        }

        public object SetLanguage(object[] parameters)
        {
            // A missing element throws IndexOutOfRangeException, and a null or non-int element
            // fails on the unboxing cast.
            var language = (int)parameters[0];
            return _LifetimeManager.SetLanguage(language);
        }

        public object PrivateDialogEnabled(object[] parameters)
        {
            var newValue = (bool)parameters[0];
            return _LifetimeManager.PrivateDialogEnabled(newValue);
        }

        public bool Environment(object[] parameters)
        {
            // This single-argument form passes an empty inner XML string, whereas Environment2
            // takes the inner XML from the second element.
            var paramxmldata = (byte[])parameters[0];
            return _LifetimeManager.Environment(paramxmldata, string.Empty);
        }

        public bool Environment2(object[] parameters)
        {
            var paramxmldata = (byte[])parameters[0];
            var innerxml = (string)parameters[1];
            return _LifetimeManager.Environment(paramxmldata, innerxml);
        }

        public bool SetSystemGuiLabel(object[] parameters)
        {
            var guiLabel = (string)parameters[0];
            return _LifetimeManager.SetSystemGuiLabel(guiLabel);
        }

        public object InitNew(object[] parameters)
        {
            var newid = (string)parameters[0];
            return _LifetimeManager.InitNew(newid);
        }

        public object Config(object[] parameters)
        {
            var innerxml = (string)parameters[0];
            return _LifetimeManager.Config(innerxml);
        }

        /// <summary>
        /// The parameters array is ignored because these calls take no arguments.
        /// </summary>
        public object PrepareToDelete(object[] parameters) =>
            _LifetimeManager.PrepareToDelete();

        public object PrepareToRelease(object[] parameters) =>
           _LifetimeManager.PrepareToRelease();

        #region Persist Methods
        internal object Load(object[] parameters)
        {
            return null;
        }

        internal object Save(object[] parameters)
        {
            // Callers must pass an object that implements UCOMIStream, or the cast throws; Load,
            // by contrast, reads no arguments and returns null.
            var stream = (UCOMIStream)parameters[0];
            return _LifetimeManager.Save(stream);
        }

        public object GetClassID(object[] parameters) =>
            _LifetimeManager.GetClassID();

        public object GetSizeMax(object[] parameters) =>
            _LifetimeManager.GetSizeMax();

        public object PersistStreamInitNew(object[] parameters)
        {
            // Returns null because the manager call yields no value.
            _LifetimeManager.PersistStreamInitNew();
            return null;
        }

        public object IsDirty(object[] parameters) =>
           _LifetimeManager.IsDirty();
        #endregion

        internal object GetGuiConnector(object[] parameters) =>
           _LifetimeManager.GetGuiConnector();
    }
}
