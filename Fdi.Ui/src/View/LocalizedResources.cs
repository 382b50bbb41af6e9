using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media.Imaging;

using System.Threading;

namespace Fdi.Ui.View
{
    /// <summary>
    /// This class is a dictionary of key/value pairs. Users can use this class to manage localized data in UIP.
    /// i.e Localizable objects like BitmapSources
    /// </summary>
    public class LocalizedResources:INotifyPropertyChanged
    {
        /// <summary>
        /// Every PropertyChanged notification is posted through this context.
        /// </summary>
        private readonly SynchronizationContext _synchrozationContext;
        private readonly Dictionary<object, object> _localizationData;
        private bool _propertyChangedNotificationPosted;
        /// <summary>
        /// Set once in the constructor. All reads and writes must come from this thread, or
        /// VerifyAccess throws.
        /// </summary>
        private Thread _ownerThread;

        internal LocalizedResources(SynchronizationContext synchrozationContext)
        {
            _synchrozationContext = synchrozationContext;
            // When the constructor runs on a thread other than the context's, Send runs
            // synchronously on the context to capture its thread as the owner.
            if (SynchronizationContext.Current == synchrozationContext)
                _ownerThread = Thread.CurrentThread;
            else
            {
                synchrozationContext.Send((o) =>
                        {
                            _ownerThread = Thread.CurrentThread;
                        }, null);
            }
                
            _localizationData = new Dictionary<object, object>();
            this._propertyChangedNotificationPosted = false;
        }

        /// <summary>
        /// Allows users to access localized data indexes (if they are BitmapImages they elegibible to be frozen and thus have no thread affinity)
        /// otherwise this is a resposibility of the caller to ensure thread safe access, however it is always advisable to access in the thread context
        /// the object was created.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public object this[object key] 
        {
            get
            {
                VerifyAccess();

                if (_localizationData.ContainsKey(key) == false)
                    return null;
                else
                {
                    object value = _localizationData[key];
                    // Stored bitmaps are cloned so callers cannot change the shared instance;
                    // other values are returned by reference.
                    BitmapImage bi = value as BitmapImage;
                    if (bi != null)
                        return bi.Clone();
                    else
                        return value;
                }
            }

            set
            {
                VerifyAccess();
                _localizationData[key] = value;

                // Many writes before the post runs produce one "Item[]" notification, because the
                // flag is cleared only when it fires.
                if(this._propertyChangedNotificationPosted == false)
                {
                    _synchrozationContext.Post((state) =>
                    {
                        RaisePropertyChangedEventForIndexer();

                    }, null);

                    this._propertyChangedNotificationPosted = true;
                }
            }
        }

        private void VerifyAccess()
        {
            if (this._ownerThread != Thread.CurrentThread)
                throw new InvalidOperationException("The calling thread does not have access to this SynchronizationContext");

        }

        private void RaisePropertyChangedEventForIndexer()
        {
            // The flag is cleared first so writes made by handlers schedule a new notification.
            this._propertyChangedNotificationPosted = false;

            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("Item[]"));
        }

        /// <summary>
        /// Helper method - allows you to check existence of any key in this class. Must be called on the owning thread.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool ContainsKey(object key)
        {
            VerifyAccess();
            return this._localizationData.ContainsKey(key);
        }


        /// <summary>
        /// Gets all keys in this class. Must be called on the owning thread.
        /// </summary>
        public IEnumerable<object> Keys
        {
            get
            {
                VerifyAccess();
                // This is a live view of the keys; changing the data while enumerating it throws.
                return this._localizationData.Keys;
            }
        }

        /// <summary>
        ///  Tells subscriber to the value of a specific key has been changed. Use the key to know which key value is changed.
        ///  sender is the LocalizationResources object.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
