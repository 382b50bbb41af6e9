using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdi.Dtm.Ui;
using Fdi.Ui.ViewModel.Layout;
using Fdi.Ui.Common;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.View;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Fdi.Ui.ViewModel.Content
{
    using StatusCode = Fdi.DeviceAccess.StatusCode;
    /// <summary>
    /// View model representing an image
    /// </summary>
    internal sealed class ImageViewModel : ViewModelBase, IImageViewModel
    {
        /// <summary>
        /// Kept alongside the base class state so dispatcher, UI enable flag, context and plugin
        /// manager are reachable from async callbacks.
        /// </summary>
        readonly IUidRendererState _rendererState;

        /// <summary>
        /// Device context
        /// </summary>
        readonly DeviceContext _deviceContext;

        /// <summary>
        /// The parent layout view model
        /// </summary>
        readonly LayoutViewModelBase _parentLayoutViewModel;

        /// <summary>
        ///  Information about the context in which this layout is rendered.
        /// For example: Whether it is displayed in a modal window.
        /// This is populated by parent layout
        /// This member may be null.
        /// </summary>
        readonly UidLayoutContext _layoutContext;

        /// <summary>
        /// Command to execute on clicking on the image
        /// </summary>
        readonly ICommand _executeLinkCommand;

        /// <summary>
        /// The <see cref="ImageT"/> item represented by this <see cref="ImageViewModel"/>
        /// </summary>
        ImageT _uidImage;

        /// <summary>
        /// Starts hidden; the constructor's call to Update sets the real value from the image's
        /// visibility flag.
        /// </summary>
        bool _isVisible = false;

        /// <summary>
        /// Image source to be bound with the Image control
        /// </summary>
        ImageSource _imageSource;

        /// <summary>
        /// Animated Image source to be bound with the Image control
        /// </summary>
        ImageSource _animatedImageSource;

        /// <summary>
        /// A handle to the memory image
        /// </summary>
        Bitmap _bitmap = null;

        /// <summary>
        /// Client handle for the monitor request
        /// </summary>
        uint? _clientHandle;

        /// <summary>
        /// <see cref="DataItem"/> object referenced by the <see cref="ImageViewModel"/>
        /// </summary>
        DataItem _dataItem;

        /// <summary>
        /// Indicates if <see cref="DataItem.DataUpdated"/> handler is registered
        /// </summary>
        bool _dataUpdateHandlerRegistered = false;

        /// <summary>
        /// Whether <see cref="ImageViewModel"/> instance is disposed
        /// </summary>
        bool _disposed = false;

        /// <summary>
        /// Display options.
        /// If the UI for this image was displayed in the edit display
        /// with <see cref="DisplayOptions.DisableUi"/> this member will reflect it.
        /// </summary>
        DisplayOptions _displayOptions;

        /// <summary>
        /// This function deletes the memory-related bit map object.
        /// </summary>
        /// <param name="hObject">bitmap object handle</param>
        /// <returns>Returns true when object is deleted otherwise false</returns>
        [DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject([In] IntPtr hObject);

        /// <summary>
        /// The parent must not be null: the constructor subscribes to its PropertyChanged so
        /// ImageLinkType is re-raised when the parent's Access changes.
        /// </summary>
        internal ImageViewModel(IUidRendererState rendererState,
            DeviceContext deviceContext,
            LayoutViewModelBase parentLayoutViewModel,
            UidLayoutContext layoutContext,
            ImageT image) : base(rendererState)
        {
            _rendererState = rendererState;
            _deviceContext = deviceContext;
            _parentLayoutViewModel = parentLayoutViewModel;
            _layoutContext = layoutContext;
            _parentLayoutViewModel.PropertyChanged += OnParentPropertyChanged;
            _executeLinkCommand = new DelegateCommand(ExecuteLink, CanExecuteLink);

            // Runs the full update path, so the first data item subscription is requested here and
            // a non-ImageT argument only traces an error.
            Update(image);
        }

        /// <summary>
        /// Disposes this instance of <see cref="ImageViewModel"/> object.
        /// This removes previously added data item for the groupId of this image data item.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing; the base class still disposes on the first call
            // through the finally block.
            if (_disposed)
            {
                return;
            }
            try
            {
                if (disposing)
                {
                    _parentLayoutViewModel.PropertyChanged -= OnParentPropertyChanged;
                    // With no client handle no data item was ever requested, so this returns
                    // early; _disposed stays false, and the finally block still calls
                    // base.Dispose.
                    if (!_clientHandle.HasValue)
                    {
                        return;
                    }
                    // Detach before removing the data item so a late update cannot touch a view
                    // model that is going away.
                    if (_dataUpdateHandlerRegistered)
                    {
                        _dataItem.DataUpdated -= OnDataUpdated;
                        _dataUpdateHandlerRegistered = false;
                    }
                    RemoveDataItemForImage(_uidImage, _clientHandle);
                }
                _disposed = true;
                _clientHandle = null;

            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Remove the data item corresponding to given image and clients
        /// </summary>
        /// <param name="image"> <see cref="ImageT"/> to remove</param>
        /// <param name="clientHandle">Clients requested</param>
        void RemoveDataItemForImage(ImageT image, uint? clientHandle)
        {
            // The reference keeps the device context alive until the asynchronous removal reports
            // back; the callback releases it on good and bad status alike.
            _deviceContext.AddReference();
            _deviceContext.DataItemStore.RemoveDataItem(clientHandle.Value, statusCode =>
            {
                _deviceContext.ReleaseReference();
                if (!statusCode.IsGood())
                {
                    Trace(Frame.TraceEventTypes.Error, "Failed to remove data item for image {0}. Exception: {1}", image.NodePath, statusCode);
                }
            });

            // Animation must stop while _bitmap still refers to the animated image, because
            // ImageAnimator identifies the animation by that image and handler.
            if (_bitmap != null && _bitmap.RawFormat.Equals(ImageFormat.Gif))
            {
                StopAnimate();
            }
            ImageSource = null;
            AnimatedImageSource = null;
            _bitmap = null;
            _dataItem = null;
        }

        /// <summary>
        /// Update the instance of <see cref="ImageViewModel"/> with new <see cref="_uidImage"/>.
        /// </summary>
        /// <param name="updatedLayout">Updated layout item</param>
        internal override void Update(object updatedLayout)
        {
            if (_disposed)
            {
                return;
            }
            // A null argument also fails this cast and then throws when GetType is called in the
            // trace.
            ImageT updated = updatedLayout as ImageT;
            if (updated == null)
            {
                Trace(Frame.TraceEventTypes.Error, "Layout update for image is of unexpected type {0}. ", updatedLayout.GetType());
                return;
            }
            UpdateImage(updated);
            base.Update(updatedLayout);
        }

        /// <summary>
        /// Updates the local instance of <see cref="ImageT"/>
        /// to the one received
        /// and updates the cached image.
        /// </summary>
        /// <param name="updatedImage">Updated image item</param>
        void UpdateImage(ImageT updatedImage)
        {
            ImageT oldImage = _uidImage;
            _uidImage = updatedImage;
            // The subscription changes only when the node path changes, so an update that keeps
            // the same path keeps the existing data item and bitmap.
            if (oldImage == null || oldImage.NodePath != updatedImage.NodePath)
            {
                ChangeImageSubscription(oldImage, updatedImage);
            }
            // Visibility applies only when specified; an image without the flag is shown.
            IsVisible = (!updatedImage.VisibilitySpecified || updatedImage.Visibility);

            // Property names are raised as strings and must match the public property names
            // exactly for bindings to refresh.
            OnPropertyChanged("UidImage");
            OnPropertyChanged("ImageLinkType");
            OnPropertyChanged("IsInline");
            OnPropertyChanged("ImageAlignment");
        }

        /// <summary>
        /// Subscribe for the node path of updated image and
        /// unsubscribe previously subscribed node path.
        /// </summary>
        /// <param name="oldImage">The old image</param>
        /// <param name="updatedImage">The updated image</param>
        void ChangeImageSubscription(ImageT oldImage, ImageT updatedImage)
        {
            // The old handler is detached first so updates from the previous node path cannot
            // overwrite the new image.
            if (_dataUpdateHandlerRegistered)
            {
                _dataItem.DataUpdated -= OnDataUpdated;
                _dataUpdateHandlerRegistered = false;
            }
            if (oldImage != null)
            {
                if (oldImage.NodePath == updatedImage.NodePath)
                {
                    return;
                }
                RemoveDataItemForImage(oldImage, _clientHandle);
            }
            // The handle returned here is used later for removal; the completion callback may run
            // after further updates, so DataItemAdded checks that the path still matches.
            _clientHandle = _deviceContext.DataItemStore.AddDataItem(updatedImage.NodePath, statusCode =>
            {
                DataItemAdded(statusCode, updatedImage);
            });
        }

        /// <summary>
        /// Invoked after adding <see cref="DataItem"/> for image to <see cref="DataItemStore"/>
        /// </summary>
        /// <param name="statusCode">Indicates if addition succeeded</param>
        /// <param name="addedImage">Added image</param>
        void DataItemAdded(StatusCode statusCode, ImageT addedImage)
        {
            // Completions that arrive after dispose or after the node path changed again are
            // ignored, so a stale data item is never attached.
            if (_disposed)
            {
                return;
            }
            if (_uidImage.NodePath != addedImage.NodePath)
            {
                return;
            }
            // A bad status is only traced; the store is still queried and the handler attached if
            // an item exists.
            if (!statusCode.IsGood())
            {
                Trace(Frame.TraceEventTypes.Error, "Failed to add data item for image {0}. Reason: {1}", addedImage.NodePath, statusCode);
            }
            _dataItem = _deviceContext.DataItemStore[_uidImage.NodePath];

            if (_dataItem == null)
            {
                return;
            }
            _dataItem.DataUpdated += OnDataUpdated;
            _dataUpdateHandlerRegistered = true;
        }

        /// <summary>
        /// Invoked when a data item for value has been updated.
        /// Updates the image selection.
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">event data</param>
        void OnDataUpdated(object sender, DataUpdateEventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            // A null value leaves the current image in place instead of clearing it.
            if (e.Value == null)
            {
                if (e.StatusCode != StatusCode.Bad_WaitingForInitialData)
                {
                    // Suppress since for the case where Bad_WaitingForInitialData is received, a subsequent data updated is published with correct value.
                    Trace(Frame.TraceEventTypes.Warning, "null value received for image with status:{0}.", e.StatusCode);
                }
                return;
            }
            // Image content arrives only as a bit string; any other data type is ignored.
            if (e.Value.DataType != DataType.Bit_String)
            {
                Trace(Frame.TraceEventTypes.Warning, "Invalid value received for Image. Expected: {0}, Actual:{1}.", DataType.Bit_String, e.Value.DataType);
                return;
            }
            // The previous GIF animation must stop before _bitmap is replaced, or ImageAnimator
            // would keep raising frames for the old image.
            if (_bitmap != null && _bitmap.RawFormat.Equals(ImageFormat.Gif))
            {
                StopAnimate();
            }
            byte[] imageBytes = e.Value.Value as byte[];
            // An empty or missing byte array clears both sources so no stale image remains
            // displayed.
            if (imageBytes == null || imageBytes.Length == 0)
            {
                ImageSource = null;
                AnimatedImageSource = null;
                _bitmap = null;
                return;
            }
            try
            {
                // The stream is not disposed because a GDI+ Bitmap reads from its source stream
                // for its lifetime, which matters for multi-frame GIF decoding.
                MemoryStream ms = new System.IO.MemoryStream(imageBytes);
                _bitmap = new Bitmap(ms);
                ImageSource = CreateBitmapSourceFromBitmap(_bitmap);
                // Each source is converted separately, so the static image and the animated frame
                // are distinct objects and freezing one does not affect the other.
                AnimatedImageSource = CreateBitmapSourceFromBitmap(_bitmap);

                if (_bitmap.RawFormat.Equals(ImageFormat.Gif))
                {
                    StartAnimate();
                }
            }
            catch (Exception)
            {
                // unable to create image from the received bit string
                ImageSource = null;
                AnimatedImageSource = null;
            }
        }

        /// <summary>
        /// Creates bitmap source from bitmap
        /// </summary>
        /// <param name="bitmap">The bitmap</param>
        /// <returns><see cref="BitmapSource"/> object</returns>
        static BitmapSource CreateBitmapSourceFromBitmap(Bitmap bitmap)
        {
            // GetHbitmap creates a GDI object that is not garbage collected; DeleteObject in
            // finally frees it even if the conversion throws.
            IntPtr intPtr = IntPtr.Zero;

            try
            {
                intPtr = bitmap.GetHbitmap();
                return Imaging.CreateBitmapSourceFromHBitmap(intPtr, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                if (intPtr != IntPtr.Zero)
                {
                    DeleteObject(intPtr);
                }
            }
        }

        /// <summary>
        /// Event handler fired when frame changed
        /// </summary>
        /// <param name="sender">Object which is sender of the event</param>
        /// <param name="e">Event args</param>
        private void OnFrameChanged(object sender, EventArgs e)
        {
            // ImageAnimator raises frame changes off the UI thread, so the work is marshalled to
            // the dispatcher; _bitmap may have been cleared by then.
            _rendererState.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                if (_bitmap == null)
                {
                    return;
                }
                FrameUpdatedCallback();
            }));
        }

        /// <summary>
        /// Event handler for frame change event
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2200:RethrowToPreserveStackDetails", Justification = "RethrowToPreserveStackDetails is not avilable in .net version < 4.5")]
        private void FrameUpdatedCallback()
        {
            // Advances _bitmap to the current frame before it is copied into a new source.
            ImageAnimator.UpdateFrames();

            if (AnimatedImageSource != null)
            {
                // need freeze this object if freezable, otherwise memory leakage
                AnimatedImageSource.Freeze();
            }
            try
            {
                // A conversion failure stops the animation so frame events do not keep failing.
                AnimatedImageSource = CreateBitmapSourceFromBitmap(_bitmap);
            }
            catch (Exception)
            {
                StopAnimate();
                AnimatedImageSource = null;
            }
        }

        /// <summary>
        /// This function starts animating the image.
        /// </summary>
        private void StartAnimate()
        {
            // Only the first frame dimension is checked; a single-frame image is never registered
            // with ImageAnimator.
            FrameDimension dimension = new FrameDimension(_bitmap.FrameDimensionsList[0]);

            // Get the number of frames in the image.
            // frameCount will be 1 for non animated bmp, gif, tiff etc...
            int frameCount = _bitmap.GetFrameCount(dimension);

            // If its animated image, then start animation.
            if (frameCount > 1)
            {
                ImageAnimator.Animate(_bitmap, new EventHandler(this.OnFrameChanged));
            }
        }

        /// <summary>
        /// This function stops animating the image.
        /// </summary>
        private void StopAnimate()
        {
            // Uses the same frame count test as StartAnimate so only images that were registered
            // are unregistered.
            FrameDimension dimension = new FrameDimension(_bitmap.FrameDimensionsList[0]);

            // Get the number of frames in the image.
            // frameCount will be 1 for non animated bmp, gif, tiff etc...
            int frameCount = _bitmap.GetFrameCount(dimension);

            // If its animated image, then stop animation.
            if (frameCount > 1)
            {
                ImageAnimator.StopAnimate(_bitmap, new EventHandler(this.OnFrameChanged));
            }
        }

        /// <summary>
        /// The <see cref="ImageT"/> item represented by this <see cref="ImageViewModel"/>
        /// </summary>
        public ImageT UidImage { get { return _uidImage; } }

        /// <summary>
        /// The parent view model
        /// </summary>
        public ILayoutViewModelBase ParentViewModel
        {
            get { return _parentLayoutViewModel; }
        }

        /// <summary>
        /// Information about the context in which this layout is rendered.
        /// For example: Whether it is displayed in a modal window.
        /// </summary>
        public UidLayoutContext LayoutContext { get { return _layoutContext; } }

        /// <summary>
        /// Link type
        /// </summary>
        public ImageLinkType ImageLinkType
        {
            get
            {
                // Any restriction (access, missing link target or DisableUi) makes the image
                // non-clickable by returning None.
                if (IsAccessRestricted
                    || _uidImage.Link == null || _uidImage.Link.Item == null
                    || (DisplayOptions & DisplayOptions.DisableUi) == DisplayOptions.DisableUi)
                {
                    return ImageLinkType.None;
                }
                else
                {
                    return GetImageLinkType(_uidImage.Link.Item);
                }
            }
        }

        public bool IsInline { get { return _uidImage.Inline; } }

        /// <summary>
        /// Resolved image alignment
        /// </summary>
        public HorizontalAlignment ImageAlignment
        {
            get
            {
                // Left wins if both alignment flags are set; with neither set the image is
                // centered.
                if (_uidImage.AlignLeft)
                {
                    return HorizontalAlignment.Left;
                }
                else if (_uidImage.AlignRight)
                {
                    return HorizontalAlignment.Right;
                }
                else
                {
                    return HorizontalAlignment.Center;
                }
            }
        }

        /// <summary>
        /// Gets the command used to execute the link
        /// </summary>
        public ICommand ExecuteLinkCommand { get { return _executeLinkCommand; } }

        /// <summary>
        /// Whether the button is visible
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; OnPropertyChanged("IsVisible"); OnPropertyChanged("Visibility"); }
        }

        /// <summary>
        /// For supporting xml binding in UWP
        /// </summary>
        public System.Windows.Visibility Visibility
        {
            // Hidden rather than Collapsed, so a hidden image keeps its layout space.
            get { return _isVisible ? Visibility.Visible : Visibility.Hidden; }
        }

        /// <summary>
        /// Image source based on the node
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                return _imageSource;
            }
            private set
            {
                _imageSource = value;
                OnPropertyChanged("ImageSource");
            }
        }

        /// <summary>
        /// Image source based on the node. This image source can be animated.
        /// </summary>
        public ImageSource AnimatedImageSource
        {
            get
            {
                return _animatedImageSource;
            }
            private set
            {
                _animatedImageSource = value;
                OnPropertyChanged("AnimatedImageSource");
            }
        }

        /// <summary>
        /// Display options.
        /// If the UI for this image was displayed in the edit display
        /// with <see cref="DisplayOptions.DisableUi"/> this member will reflect it.
        /// </summary>
        public DisplayOptions DisplayOptions
        {
            get { return _displayOptions; }
            set
            {
                // Must be set on the owner thread; VerifyAccess throws otherwise.
                OwnerThread.VerifyAccess();
                _displayOptions = value;
                // ImageLinkType depends on DisableUi, so it is raised along with the option
                // itself.
                OnPropertyChanged("ImageLinkType");
                OnPropertyChanged("DisplayOptions");
            }
        }

        #region Image Link

        /// <summary>
        /// Invoked when parent property changes
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="args">Event data</param>
        void OnParentPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "Access")
            {
                OnPropertyChanged("ImageLinkType");
            }
        }

        /// <summary>
        /// Whether launching uip is allowed
        /// </summary>
        /// <param name="parameter">command parameter</param>
        /// <returns></returns>
        bool CanExecuteLink(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Executes the link for given byte string data
        /// </summary>
        /// <param name="parameter">The command parameter; not used</param>
        void ExecuteLink(object parameter)
        {
            //Old implementation will check if the device supports the required plugin
            //This implementation will ask device to represent it. This is required because
            //in a single device type, the plugins availability may vary based on the device type revision
            //Based on the reference type, we can invoke the corresponding item available on device
            if (_uidImage.Link == null || _uidImage.Link.Item == null)
            {
                return;
            }
            // Reads ImageLinkType again, so access and display option checks apply at click time
            // as well.
            switch (ImageLinkType)
            {
                case ImageLinkType.Window:
                case ImageLinkType.Dialog:
                    MenuReferenceT menuReference = _uidImage.Link.Item as MenuReferenceT;
                    if (menuReference != null)
                    {
                        // Falls back to the parent's parent when the direct parent is not a menu
                        // layout.
                        var parentMenuViewModel = (_parentLayoutViewModel as Layout.MenuLayoutViewModelBase) ?? _parentLayoutViewModel.Parent;
                        _rendererState.OpenDetailsWindow(_deviceContext,
                            parentMenuViewModel,
                            menuReference,
                            ImageLinkType == ImageLinkType.Dialog);
                    }
                    break;
                case ImageLinkType.Action:
                    ExecuteAction();
                    break;
                case ImageLinkType.Plugin:
                    LaunchUip();
                    break;
            }
        }

        /// <summary>
        /// Executes the UID <see cref="ActionT"/>
        /// Uses the replaced label.
        /// </summary>
        void ExecuteAction()
        {
            if (_uidImage.Link != null)
            {
                ActionT mref = _uidImage.Link.Item as ActionT;
                if (mref != null)
                {
                    // for hart protocol the action does not gets executed 
                    // since in a table there is an attribute currently not
                    // present
                    if (string.IsNullOrEmpty(Label))
                    {
                        // fetch action label
                        ReadMethodLabel(mref.Name);
                        return;
                    }

                    // The UI is disabled while the action runs and restored in the completion
                    // callback to its value before the call.
                    bool wasUiEnabled = _rendererState.IsUiEnabled;
                    _rendererState.IsUiEnabled = false;

                    _deviceContext.ExecuteAction(Label,
                        mref.Help,
                        new ActionT[] { mref },
                        ActionType.UserAction,
                        invocationSucceeded =>
                        {
                            // Restore active interface enabled state
                            _rendererState.IsUiEnabled = wasUiEnabled;
                            return null;
                        });
                }
            }
        }

        void ReadMethodLabel(string nodePath)
        {
            try
            {
                FdiList<ReadSpecifier> readSpecifiers = new FdiList<ReadSpecifier>();
                readSpecifiers.Add(new ReadSpecifier(new NodeSpecifier(nodePath, true), AttributeType.Label));
                // The read completes on another thread; OnReadComplete hands the result to the
                // dispatcher.
                _deviceContext.EditContext.DeviceModel.BeginRead(readSpecifiers, false, 0, result =>
                {
                    OnReadComplete(result);
                }, null);
            }
            catch (Exception ex)
            {
                Trace(Frame.TraceEventTypes.Error, "Failed to read method label for nodepath: '" + nodePath + "'." + "Exception:" + ex);
            }
        }

        void OnReadComplete(IAsyncResult asyncResult)
        {
            // Schedule for handling on Owner thread
            _rendererState.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                OnReadCompleteOnOwnerThread(asyncResult);
            }));
        }

        void OnReadCompleteOnOwnerThread(IAsyncResult asyncResult)
        {
            FdiList<ReadResult> res = null;
            try
            {
                res = _deviceContext.EditContext.DeviceModel.EndRead(asyncResult);
            }
            catch (Exception ex)
            {
                Trace(Frame.TraceEventTypes.Error, "Failed to read method label''. Exception:" + ex);
            }
            finally
            {
                // Runs in finally so the action is attempted even when the label read fails,
                // possibly with an empty label.
                if (res != null && res.Count > 0)
                {
                    DataValue actionVal = res[0].Value;
                    Label = actionVal?.Value?.ToString();
                }

                // try invoking action
                ActionT mref = _uidImage.Link.Item as ActionT;
                if (mref != null)
                {
                    bool wasUiEnabled = _rendererState.IsUiEnabled;
                    _rendererState.IsUiEnabled = false;

                    _deviceContext.ExecuteAction(Label,
                        mref.Help,
                        new ActionT[] { mref },
                        ActionType.UserAction,
                        invocationSucceeded =>
                        {
                            // Restore active interface enabled state
                            _rendererState.IsUiEnabled = wasUiEnabled;
                            return null;
                        });
                }
            }
        }

        /// <summary>
        /// This method will launch the HART plugin.
        /// </summary>
        void LaunchUip()
        {
            if (_uidImage.Link != null)
            {
                PluginT mref = _uidImage.Link.Item as PluginT;

                if (mref == null)
                {
                    return;
                }

                if (string.IsNullOrEmpty(mref.Identifier))
                {
                    return;
                }

                try
                {
                    // The Guid constructor throws for a malformed identifier; the catch reports it
                    // as an unhandled exception event instead of crashing.
                    Guid id = new Guid(mref.Identifier);
                    _rendererState.DeviceInstanceUiManager.UipManager.BeginOpenDtmUi(id, mref.Label, mref.Help, _rendererState.Context, _rendererState.TraceLevel,
                        _rendererState.CurrentCountry, _rendererState.CurrentCulture, LaunchUipFinished, null);
                }
                catch (Exception ex)
                {
                    _rendererState.RaiseUnhandledExceptionEvent(this, new UnhandledExceptionEventArgs(ex, false));
                }
            }
        }

        void LaunchUipFinished(IAsyncResult asyncResult)
        {
            // The completion arrives on a worker thread, so EndOpenDtmUi and error reporting run
            // on the dispatcher.
            _rendererState.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                try
                {
                    _rendererState.DeviceInstanceUiManager.UipManager.EndOpenDtmUi(asyncResult);
                }
                catch (Exception ex)
                {
                    _rendererState.RaiseUnhandledExceptionEvent(this, new UnhandledExceptionEventArgs(ex, false));
                }
            }));
        }

        /// <summary>
        /// Returns action type
        /// </summary>
        /// <param name="item">action item</param>
        ImageLinkType GetImageLinkType(object item)
        {
            ActionT openAction = item as ActionT;
            if (openAction != null)
            {
                // depending on ccable access as well as on layout access?
                if (_rendererState.Context == Dtm.Ui.Context.Offline)
                {
                    if (
                        (_parentLayoutViewModel != null && _parentLayoutViewModel.Access == Fdi.Ui.DataModel.AccessT.ONLINE)
                        || (openAction.AccessSpecified && openAction.Access == Fdi.Ui.DataModel.AccessT.ONLINE)
                        )
                        return ImageLinkType.None;
                }
                // Specialist actions are offered only when the renderer state is in specialist
                // mode.
                if (openAction.ClassSpecified && openAction.Class == Fdi.Ui.DataModel.ActionClassT.SPECIALIST)
                {
                    if (!_rendererState.Specialist)
                    {
                        return ImageLinkType.None;
                    }
                }
                return ImageLinkType.Action;
            }
            else if (item is PluginT)
            {
                return ImageLinkType.Plugin;
            }
            else
            {
                MenuReferenceT menuReference = item as MenuReferenceT;
                if (menuReference == null)
                    return ImageLinkType.None;
                // Dialog, edit display and unspecified styles always open as dialogs; other styles
                // open as windows unless already inside a modal layout.
                if ((!menuReference.StyleSpecified) ||
                    menuReference.Style == MenuStyleT.Dialog ||
                        menuReference.Style == MenuStyleT.EditDisplay ||
                        menuReference.Style == MenuStyleT.NOT_SPECIFIED)
                    return ImageLinkType.Dialog;
                // _layoutContext may be null; a missing context is treated as not modal.
                if (_layoutContext == null || !_layoutContext.IsModal)
                    return ImageLinkType.Window;
                return ImageLinkType.Dialog;
            }
        }

        #endregion
    }
}
