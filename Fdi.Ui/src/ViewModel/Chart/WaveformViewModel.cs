/*
 * Binds one chart waveform to live device data and keeps its presentation state in step with its
 * layout description. UpdateWaveform applies the label, colour, visibility and vertical axis. It
 * then rebuilds or refreshes the key points and the element or point lists for the Horizontal,
 * Vertical, XY or YT shape, and subscribes one data item per value slot through a chain of
 * callbacks that ends in the caller's continuation. Device updates land in per-slot buffers and
 * pending flags, which ProcessDataUpdate later applies to the view models. Edits go back through
 * lock, write and unlock steps, and initialization and uninitialization run the waveform's action
 * lists around all of this.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Media;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdi.Dtm.Ui;
using Fdi.Ui.Common;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;

namespace Fdi.Ui.ViewModel.Chart
{
    /// <summary>
    /// Per-waveform view model owned by a GraphViewModel. It holds four value slots (X values, Y
    /// values, key-point X, key-point Y), and each slot has its own subscribed data item, client
    /// handle, last received data buffer, pending flag and change-state info. Work that involves
    /// the device is asynchronous and continuation-passing: each step calls the next step from its
    /// callback.
    /// </summary>
    [SuppressMessage("Style", "IDE0130:Namespace does not match folder structure", Justification = "Partial class related to UI presentation plug-in - does not follow standard.")]
    internal class WaveformViewModel
        : ViewModelBase
        , IWaveformViewModel
        , IAsyncInitialization
        , IAsyncUninitialization
    {
        /// <summary>
        /// Owning graph; it supplies the device context, the data item store, axis lookup,
        /// expression evaluation and the scheduling of data updates.
        /// </summary>
        private readonly GraphViewModel _graph;
        private readonly string _name;
        private WaveformT _waveform;

        /// <summary>
        /// Only the YT shape uses these. They hold the X start and step applied when the points
        /// were last built, so the next YT layout can tell whether a rebuild is needed.
        /// </summary>
        private double? _xInitial;
        private double? _xIncrement;
        private readonly IUidRendererState _rendererState;

        /// <summary>
        /// Set after EndInitLock succeeds during a write and cleared by UnlockDeviceIfLocked, so an
        /// exit lock is only requested once per acquired lock.
        /// </summary>
        private bool _deviceIsLocked;
        /// <summary>
        /// Node specifier built once in the constructor and passed to both BeginInitLock and
        /// BeginExitLock.
        /// </summary>
        private readonly NodeSpecifier _deviceNodeSpecifier;
        /// <summary>
        /// The initialized flag gates Uninitialize and Refresh, and the uninitialization flag makes
        /// CompleteModification refuse new writes.
        /// </summary>
        private bool _initializationRequested;
        private bool _initializationSucceeded;
        private bool _uninitializationRequested;
        /// <summary>
        /// Stage of the current edit; PrepareModification, CompleteModification, FailModification
        /// and the write callbacks move it between ModificationPending, CompletingModification,
        /// ModificationFailed and None.
        /// </summary>
        private ModificationState _modificationState;

        #region Related to View

        private bool _isVisible;

        private bool _emphasis;

        private Color? _lineColor;

        private string _lineColorName;

        private LineTypeT? _lineType;

        /// <summary>
        /// Axis resolved by name from the graph in UpdateWaveform; it is null when no axis
        /// reference is given or the graph finds none.
        /// </summary>
        private AxisViewModel _verticalAxis;

        private WaveformType _waveformType;

        /// <summary>
        /// Aggregated change state exposed as ChangeStateInfo. Its status code is recomputed from
        /// the per-slot infos by UpdateAggregatedStatusCode.
        /// </summary>
        private readonly ChangeStateInfo _changeStateInfoInfo;

        /// <summary>
        /// One change-state info per value slot. A slot's entry is created when its data item
        /// subscribes, cleared when the item is removed, and stays null while the slot has no
        /// subscription.
        /// </summary>
        private readonly ChangeStateInfo[] _changeStateInfos = new ChangeStateInfo[4];

        #endregion

        #region Related to data

        /// <summary>
        /// Subscribed data item per value slot, indexed by ValuesIndex. A null entry means the slot
        /// is not subscribed, and UpdateWaveformParameter compares the entry's NodePath with the
        /// requested path.
        /// </summary>
        private readonly DataItem[] _dataItems = new DataItem[4];

        /// <summary>
        /// Handle returned by the data item store for each slot; RemoveDataItem passes it back to
        /// unsubscribe.
        /// </summary>
        private readonly uint?[] _clientHandles = new uint?[4];

        /// <summary>
        /// Buffer used to save last known values.
        /// These values will be used to save remaining values if received waveform is of smaller size.
        /// </summary>
        private readonly WaveformDataBuffer[] _waveformDataBuffer = new WaveformDataBuffer[4];

        /// <summary>
        /// Flag to indicate that there is pending data update.
        /// </summary>
        private readonly bool[] _pendingUpdates = new bool[4];

        /// <summary>
        /// Key points, built from paired X and Y element lists of equal length; null when the
        /// layout has no valid key point list.
        /// </summary>
        private List<WaveformCoordinateViewModel> _keyPoints;

        /// <summary>
        /// Point list shared by the XY and YT shapes. For XY it is built from paired X and Y
        /// elements; for YT each point has a computed X value and a Y element.
        /// </summary>
        private List<WaveformCoordinateViewModel> _xyDatPoints;

        private List<WaveformElementViewModel> _xElements;

        private List<WaveformElementViewModel> _yElements;

        /// <summary>
        /// Point count that was in effect when _xyDatPoints was last rebuilt, compared on each
        /// layout update to decide whether to rebuild.
        /// </summary>
        private uint _numberOfPoints;

        #endregion

        /// <summary>
        /// Only stores state; nothing is subscribed and no action runs until Initialize is called.
        /// </summary>
        internal WaveformViewModel(
            IUidRendererState rendererState,
            GraphViewModel graph,
            WaveformT waveform)
            : base(rendererState)
        {
            this._graph = graph;
            this._rendererState = rendererState;
            this._waveform = waveform;
            this._name = waveform.Name;
            this._changeStateInfoInfo = new ChangeStateInfo(this._rendererState);
            this._initializationRequested = false;
            this._initializationSucceeded = false;
            this._uninitializationRequested = false;
            // The online flag follows the renderer context and is fixed for the lifetime of this
            // instance.
            this._deviceNodeSpecifier = new NodeSpecifier(string.Empty, rendererState.Context == Context.Online);
        }

        #region IAsyncInitialization implementation

        /// <summary>
        /// Runs the waveform's init actions, if any, then applies the layout through
        /// InitActionCompleted; the continuation receives null on success or an exception.
        /// </summary>
        void IAsyncInitialization.Initialize(Action<Exception> continuation)
        {
            this._initializationRequested = true;
            // A missing list or missing action array counts as a successful init, so layout and
            // subscriptions still happen.
            if (this._waveform.InitActionList == null || this._waveform.InitActionList.Action == null)
            {
                this.InitActionCompleted(true, continuation);
                return;
            }

            // The callback's null return tells the action runner there is no further action to
            // chain.
            this._graph.DeviceContext.ExecuteActionList(
                this._waveform.InitActionList,
                (bool suceeded) =>
                {
                    this.InitActionCompleted(suceeded, continuation);
                    return null;
                });
        }

        /// <summary>
        /// A failed init action reports an exception and skips UpdateWaveform, so no data items get
        /// subscribed and _initializationSucceeded stays false.
        /// </summary>
        private void InitActionCompleted(bool succeeded, Action<Exception> continuation)
        {
            if (!succeeded)
            {
                continuation(new Exception("Failed to initialize graph waveform"));
                return;
            }

            // _initializationSucceeded becomes true only after the whole subscription chain in
            // UpdateWaveform has called back.
            this.UpdateWaveform(this._waveform, () =>
            {
                this._initializationSucceeded = true;
                continuation(null);
            });
        }
        #endregion

        #region IAsyncUninitialization implementation
        /// <summary>
        /// Undoes a successful initialization: it runs the exit actions, then removes all four slot
        /// subscriptions in order.
        /// </summary>
        void IAsyncUninitialization.Uninitialize(Action<Exception> continuation)
        {
            this._uninitializationRequested = true;

            // If initialization never completed there are no exit actions to run and nothing to
            // remove, so it reports success at once. The flag set above still blocks later writes.
            if (!this._initializationSucceeded)
            {
                continuation(null);
                return;
            }

            // The exit action list goes to the device context even when it is null, unlike the
            // init path, which checks first.
            this._graph.DeviceContext.ExecuteActionList(
                this._waveform.ExitActionList,
                (bool suceeded) =>
                {
                    this.ExitActionCompleted(suceeded, continuation);
                    return null;
                });
        }

        private void ExitActionCompleted(bool succeeded, Action<Exception> continuation)
        {
            // A failed exit action does not stop cleanup; the error is carried along and reported
            // only after every slot has been removed.
            var exception = succeeded ? null : new Exception($"Exit Action for waveform '{this._name}' failed.");
            this.RemoveNextDataItem(ValuesIndex.FirstIndex, exception, continuation);
        }

        /// <summary>
        /// Removes slot subscriptions one after another by recursing from each removal callback, so
        /// the next removal starts only after the previous one finishes.
        /// </summary>
        private void RemoveNextDataItem(ValuesIndex valuesIndex, Exception priorException, Action<Exception> continuation)
        {
            // Recursion stops once the index passes KeypointY, the last of the four slots.
            if ((int)valuesIndex > (int)ValuesIndex.KeypointY)
            {
                continuation(priorException);
                return;
            }

            this.RemoveDataItem(valuesIndex, removeDataItemException =>
            {
                // The first error is kept: an earlier exception takes priority over any later
                // removal failure.
                this.RemoveNextDataItem(valuesIndex + 1, priorException ?? removeDataItemException, continuation);
            });
        }
        #endregion


        #region Internal methods
        /// <summary>
        /// Entry point for a new layout description. It updates the presentation properties
        /// synchronously, then starts the asynchronous chain: key points (or their removal), then
        /// the shape-specific lists, then the X and Y subscriptions. The continuation runs once, at
        /// the end of that chain.
        /// </summary>
        internal void UpdateWaveform(WaveformT waveform, Action continuation)
        {
            this._waveform = waveform;

            this.Label = this._waveform.Label;
            this.Help = this._waveform.Help;
            // Visibility defaults to true when the layout does not specify it.
            this.IsVisible = !waveform.VisibilitySpecified || waveform.Visibility;
            this.Emphasis = waveform.Emphasis;
            this.LineColorName = waveform.LineColor;
            this.LineColor = this.GetWaveformLineColor(waveform);
            // An unspecified line type maps to null rather than to the enum's default value.
            this.LineType = this._waveform.LineTypeSpecified ? this._waveform.LineType :(LineTypeT?)null;
            // Handling and IsReadOnly are read straight from _waveform, so they are re-announced
            // whenever the description is replaced.
            this.OnPropertyChanged(nameof(Handling));
            this.OnPropertyChanged(nameof(IsReadOnly));

            // An absent or empty axis reference yields null, which clears any previously bound
            // axis.
            var verticalAxis =
                waveform.VerticalAxis == null || string.IsNullOrEmpty(waveform.VerticalAxis.AxisRef)
                    ? null
                    : this._graph.FindAxisByName(waveform.VerticalAxis.AxisRef);
            // Reference comparison, so the change is raised only when a different axis object is
            // bound.
            if (this._verticalAxis != verticalAxis)
            {
                this._verticalAxis = verticalAxis;
                this.OnPropertyChanged(nameof(VerticalAxis));
            }

            // Key points are used only when both X and Y lists exist, are non-empty and have the
            // same count. Any other key point layout removes the key point subscriptions instead.
            if (this._waveform.KeyPointList == null
                || this._waveform.KeyPointList.Xvalues == null
                || this._waveform.KeyPointList.Xvalues.DataArrayNodePath == null
                || this._waveform.KeyPointList.Xvalues.WaveformVectorElementList == null
                || !this._waveform.KeyPointList.Xvalues.WaveformVectorElementList.Any()
                || this._waveform.KeyPointList.Yvalues == null
                || this._waveform.KeyPointList.Xvalues.DataArrayNodePath == null
                || this._waveform.KeyPointList.Yvalues.WaveformVectorElementList == null
                || !this._waveform.KeyPointList.Yvalues.WaveformVectorElementList.Any()
                || this._waveform.KeyPointList.Xvalues.WaveformVectorElementList.Count()
                    != this._waveform.KeyPointList.Yvalues.WaveformVectorElementList.Count())
            {
                // After both key point slots are unsubscribed, the chain moves straight on to the
                // waveform body.
                this.RemoveKeyPointDataItems(() =>
                {
                    this.UpdateWaveformData(continuation);
                });
            }
            else
            {
                // This path subscribes the key point slots before continuing to UpdateWaveformData
                // through UpdateKeyPointYParameter.
                this.UpdateKeyPointValues(continuation);
            }
        }

        /// <summary>
        /// Clears the key point list first, so the view drops them immediately, then unsubscribes
        /// the X and then the Y key point slots. Removal errors are only traced and never stop the
        /// chain.
        /// </summary>
        private void RemoveKeyPointDataItems(Action continuation)
        {
            this._keyPoints = null;
            this.OnPropertyChanged(nameof(KeyPoints));

            this.RemoveDataItem(ValuesIndex.KeypointX, exception =>
            {
                this.TraceException(exception);

                this.RemoveDataItem(ValuesIndex.KeypointY, exception2 =>
                {
                    this.TraceException(exception2);

                    continuation();
                });
            });
        }

        /// <summary>
        /// Reuses the existing key point view models when the count is unchanged and updates their
        /// element descriptions in place; otherwise builds a new list and raises KeyPoints.
        /// </summary>
        private void UpdateKeyPointValues(Action continuation)
        {
            // A change in count is the only trigger for a rebuild; equal counts keep the same
            // objects and just rebind their elements.
            if (this._keyPoints == null
                || this._keyPoints.Count != this._waveform.KeyPointList.Xvalues.WaveformVectorElementList.Count())
            {
                this._keyPoints = new List<WaveformCoordinateViewModel>();
                for (int i = 0; i < this._waveform.KeyPointList.Xvalues.WaveformVectorElementList.Count(); i++)
                {
                    var xElement = this._waveform.KeyPointList.Xvalues.WaveformVectorElementList[i];
                    var yElement = this._waveform.KeyPointList.Yvalues.WaveformVectorElementList[i];
                    this._keyPoints.Add(
                        new WaveformCoordinateViewModel(xElement, yElement, this, true, this._rendererState));
                }
                this.OnPropertyChanged(nameof(KeyPoints));
            }
            else
            {
                for (int i = 0; i < this._waveform.KeyPointList.Xvalues.WaveformVectorElementList.Count(); i++)
                {
                    var xElement = this._waveform.KeyPointList.Xvalues.WaveformVectorElementList[i];
                    var yElement = this._waveform.KeyPointList.Yvalues.WaveformVectorElementList[i];
                    this._keyPoints[i].UpdateWaveformCoordinate(xElement, yElement);
                }
            }
            
            // Buffered values from an earlier update are applied again to the fresh or rebound
            // points. clearBuffer=true drops a buffer that is too short for the new point count.
            if (this._waveformDataBuffer[(int)ValuesIndex.KeypointX] != null)
            {
                this.UpdateKeyPointsData(this._waveformDataBuffer[(int)ValuesIndex.KeypointX].DataPoints, ValuesIndex.KeypointX, true);
            }

            if (this._waveformDataBuffer[(int)ValuesIndex.KeypointY] != null)
            {
                this.UpdateKeyPointsData(this._waveformDataBuffer[(int)ValuesIndex.KeypointY].DataPoints, ValuesIndex.KeypointY, true);
            }

            // Subscribes the key point X slot, then Y, then continues with the waveform data.
            this.UpdateKeyPointXParameter(continuation);
        }

        /// <summary>
        /// Works out the shape from the layout, rebuilds its element or point lists, and then
        /// subscribes the X and Y value slots. With no recognizable shape it calls the continuation
        /// at once and leaves the existing subscriptions in place.
        /// </summary>
        private void UpdateWaveformData(Action continuation)
        {
            var waveformType = this.GetWaveformType(this._waveform);
            if (!waveformType.HasValue)
            {
                continuation();
                return;
            }

            // When the shape changes, all cached lists and the YT origin are dropped, so the
            // shape-specific update below always builds fresh lists rather than rebinding objects
            // of the old shape.
            if (this.WaveformType != waveformType.Value)
            {
                this._xInitial = null;
                this._xIncrement = null;
                this._xyDatPoints = null;
                this._xElements = null;
                this._yElements = null;
            }

            // Setting through the property raises WaveformType only when the value actually
            // changes.
            this.WaveformType = waveformType.Value;

            switch (this._waveformType)
            {
                case WaveformType.Horizontal:
                    this.UpdateHorizontalWaveform();
                    break;
                case WaveformType.Vertical:
                    this.UpdateVerticalWaveform();
                    break;
                case WaveformType.XY:
                    this.UpdateXYWaveform();
                    break;
                case WaveformType.YT:
                    this.UpdateYTWaveform();
                    break;
            }

            // Subscriptions come last, so the elements and points exist before any new data
            // arrives for them.
            this.UpdateXParameter(continuation);
        }

        /// <summary>
        /// The horizontal shape has only Y elements. It returns without change when the Y list is
        /// missing or empty, leaving any earlier _yElements as they were.
        /// </summary>
        private void UpdateHorizontalWaveform()
        {
            var horizontalWaveform = this._waveform.WaveformType as WaveformTypeHorizontalT;
            if (horizontalWaveform == null
                || horizontalWaveform.Yvalues == null
                || horizontalWaveform.Yvalues.WaveformVectorElementList == null
                || !horizontalWaveform.Yvalues.WaveformVectorElementList.Any())
            {
                return;
            }

            var yValues = horizontalWaveform.Yvalues.WaveformVectorElementList;
            // A new element list is built only when the count differs; otherwise each existing
            // element is updated in place, so bindings survive a layout refresh.
            if (this._yElements == null || this._yElements.Count != yValues.Count())
            {
                this._yElements = new List<WaveformElementViewModel>();
                foreach (var yValue in yValues)
                {
                    this._yElements.Add(new WaveformElementViewModel(yValue, this, ValuesIndex.Y, this._rendererState));
                }
                this.OnPropertyChanged(nameof(Y));
            }
            else
            {
                // Same count as before, so index i of the old list matches index i of the new
                // layout.
                for (int i = 0; i < yValues.Count(); i++)
                {
                    this._yElements[i].Update(yValues[i]);
                }
            }


            // Reapplies the last received Y array, if one was buffered, to the new or updated
            // elements.
            if (this._waveformDataBuffer[(int)ValuesIndex.Y] != null)
            {
                this.UpdateHorizontalWaveformData(this._waveformDataBuffer[(int)ValuesIndex.Y].DataPoints, true);
            }
        }

        /// <summary>
        /// The vertical shape mirrors the horizontal one but works on the X slot and the X element
        /// list.
        /// </summary>
        private void UpdateVerticalWaveform()
        {
            var verticalWaveform = this._waveform.WaveformType as WaveformTypeVerticalT;
            if (verticalWaveform == null
                || verticalWaveform.Xvalues == null
                || verticalWaveform.Xvalues.WaveformVectorElementList == null
                || !verticalWaveform.Xvalues.WaveformVectorElementList.Any())
            {
                return;
            }

            var xValues = verticalWaveform.Xvalues.WaveformVectorElementList;
            if (this._xElements == null || this._xElements.Count != xValues.Count())
            {
                this._xElements = new List<WaveformElementViewModel>();
                foreach (var xValue in xValues)
                {
                    // X elements are tagged with the X slot (FirstIndex), the slot whose data and
                    // writes they represent.
                    this._xElements.Add(new WaveformElementViewModel(xValue, this, ValuesIndex.FirstIndex, this._rendererState));
                }
                this.OnPropertyChanged(nameof(X));
            }
            else
            {
                for (int i = 0; i < xValues.Count(); i++)
                {
                    this._xElements[i].Update(xValues[i]);
                }
            }

            // Reapplies the last buffered X array to the rebuilt or rebound X elements.
            if (this._waveformDataBuffer[(int)ValuesIndex.FirstIndex] != null)
            {
                this.UpdateVerticalWaveformData(this._waveformDataBuffer[(int)ValuesIndex.FirstIndex].DataPoints, true);
            }
        }

        /// <summary>
        /// The XY shape needs X and Y lists that each have a data array path, are non-empty and
        /// have the same count. Any other layout leaves the current points as they were.
        /// </summary>
        private void UpdateXYWaveform()
        {
            var xyWaveform = this._waveform.WaveformType as WaveformTypeXYT;
            if (xyWaveform == null
                || xyWaveform.Xvalues == null
                || xyWaveform.Xvalues.DataArrayNodePath == null
                || xyWaveform.Xvalues.WaveformVectorElementList == null
                || !xyWaveform.Xvalues.WaveformVectorElementList.Any()
                || xyWaveform.Yvalues == null
                || xyWaveform.Yvalues.DataArrayNodePath == null
                || xyWaveform.Yvalues.WaveformVectorElementList == null
                || !xyWaveform.Yvalues.WaveformVectorElementList.Any()
                || xyWaveform.Xvalues.WaveformVectorElementList.Count() != xyWaveform.Yvalues.WaveformVectorElementList.Count())
            {
                return;
            }

            // The point count comes from the NUMBER_OF_POINTS expression when one is given;
            // otherwise it equals the number of X elements.
            uint numberOfPoints = 0;
            if (string.IsNullOrEmpty(xyWaveform.NumberOfPoints))
            {
                numberOfPoints = (uint)xyWaveform.Xvalues.WaveformVectorElementList.Count();
            }
            else
            {
                numberOfPoints = this._graph.ExtractUIntValue(xyWaveform.NumberOfPoints);
            }
            

            // A declared count larger than the element list cannot be built, so the layout is
            // skipped with a warning. Example: 4 elements with NUMBER_OF_POINTS 6 is rejected,
            // while 6 elements with NUMBER_OF_POINTS 4 builds 4 points.
            if (xyWaveform.Xvalues.WaveformVectorElementList.Count() < numberOfPoints)
            {
                this.Trace(Frame.TraceEventTypes.Warning,
                    "Points recevied in '{0} ' waveform are less than NUMBER_OF_POINTS.",
                    this._waveform.Name);
                return;
            }

            // Rebuilds when there is no list, when the list size differs from the element count,
            // or when the point count changed.
            if (this._xyDatPoints == null
                || this._xyDatPoints.Count != xyWaveform.Xvalues.WaveformVectorElementList.Count()
                || this._numberOfPoints != numberOfPoints)
            {
                this._numberOfPoints = numberOfPoints;
                var oldPoints = this._xyDatPoints;
                // Old values are carried over only if the old list covers every new index.
                // Example: 8 old points and 5 new ones copy the first 5 X and Y values; 3 old
                // points and 5 new ones start unfilled.
                var syncValues = oldPoints != null && oldPoints.Count >= numberOfPoints;
                this._xyDatPoints = new List<WaveformCoordinateViewModel>();
                for (int i = 0; i < numberOfPoints; i++)
                {
                    var xElement = xyWaveform.Xvalues.WaveformVectorElementList[i];
                    var yElement = xyWaveform.Yvalues.WaveformVectorElementList[i];
                    var point = new WaveformCoordinateViewModel(xElement, yElement, this, false, this._rendererState);
                    this._xyDatPoints.Add(point);

                    if (syncValues)
                    {
                        point.UpdateXValue(oldPoints[i].UnscaledXValue);
                        point.UpdateYValue(oldPoints[i].UnscaledYValue);
                    }
                }
                this.OnPropertyChanged(nameof(XyDataPoints));
            }
            else
            {
                // Same shape and count, so only the element descriptions of the first
                // numberOfPoints points are rebound.
                for (int i = 0; i < numberOfPoints; i++)
                {
                    var xElement = xyWaveform.Xvalues.WaveformVectorElementList[i];
                    var yElement = xyWaveform.Yvalues.WaveformVectorElementList[i];
                    this._xyDatPoints[i].UpdateWaveformCoordinate(xElement, yElement);
                }
            }

            // Update waveform data as well if there is any data update pending.
            if (this._waveformDataBuffer[(int)ValuesIndex.FirstIndex] != null)
            {
                this.UpdateXYWaveformData(
                    this._waveformDataBuffer[(int)ValuesIndex.FirstIndex].DataPoints,
                    ValuesIndex.FirstIndex,
                    true);
            }

            // Y values are reapplied separately; each slot's buffer is checked and cleared on its
            // own.
            if (this._waveformDataBuffer[(int)ValuesIndex.Y] != null)
            {
                this.UpdateXYWaveformData(
                    this._waveformDataBuffer[(int)ValuesIndex.Y].DataPoints,
                    ValuesIndex.Y,
                    true);
            }
        }

        /// <summary>
        /// The YT shape has computed X values: point i sits at Xinitial + i × Xincrement. Only its
        /// Y values come from device data.
        /// </summary>
        private void UpdateYTWaveform()
        {
            var ytWaveform = this._waveform.WaveformType as WaveformTypeYTT;
            if (ytWaveform == null
                || ytWaveform.Xinitial == null
                || ytWaveform.Xincrement == null
                || ytWaveform.Yvalues == null)
            {
                // Any of the three required parts missing aborts the layout update with a warning.
                this.Trace(
                    Frame.TraceEventTypes.Warning,
                    "Invalid layout information received for waveform type YT. " + ytWaveform);
                return;
            }

            uint numberOfPoints = 0;
            if (string.IsNullOrEmpty(ytWaveform.NumberOfPoints))
            {
                // Without NUMBER_OF_POINTS the count falls back to the Y element count, or 0 when
                // that list is null. Zero is then rejected by the check below.
                numberOfPoints = (uint)(ytWaveform.Yvalues.WaveformVectorElementList?.Count() ?? 0);
            }
            else
            {
                numberOfPoints = this._graph.ExtractUIntValue(ytWaveform.NumberOfPoints);
            }

            var xInitial = this.Variant2Double(ytWaveform.Xinitial);
            var xIncrement = this.Variant2Double(ytWaveform.Xincrement);
            var yValues = ytWaveform.Yvalues.WaveformVectorElementList;

            // Example: 3 Y elements with NUMBER_OF_POINTS 5 is rejected; 5 Y elements with no
            // NUMBER_OF_POINTS builds 5 points.
            if (yValues == null || yValues.Count() < numberOfPoints)
            {
                this.Trace(
                    Frame.TraceEventTypes.Warning,
                    "Y value received in layout informatoin '{0} ' waveform(YT) are eitther 0 or less than NUMBER_OF_POINTS.",
                    this._waveform.Name);
                return;
            }

            // Besides the count checks used for XY, a first build (no stored origin) forces a
            // rebuild. A changed Xinitial or Xincrement alone does not rebuild, because the
            // in-place branch below recomputes X anyway.
            if (!this._xInitial.HasValue
                || !this._xIncrement.HasValue
                || this._xyDatPoints == null
                || this._xyDatPoints.Count != ytWaveform.Yvalues.WaveformVectorElementList.Count()
                || this._numberOfPoints != numberOfPoints)
            {
                this._xInitial = xInitial;
                this._xIncrement = xIncrement;
                this._numberOfPoints = numberOfPoints;
                var oldPoints = this._xyDatPoints;
                var syncValues = oldPoints != null && oldPoints.Count >= numberOfPoints;
                this._xyDatPoints = new List<WaveformCoordinateViewModel>();
                for (int i = 0; i < numberOfPoints; i++)
                {
                    // A synthetic X element marked read-only stands in for the layout element,
                    // because X is computed here and not read from the device.
                    var xElement = new WaveformVectorElementT
                    {
                        Handling = HandlingT.ro
                    };
                    var yElement = ytWaveform.Yvalues.WaveformVectorElementList[i];
                    var point = new WaveformCoordinateViewModel(xElement, yElement, this, false, this._rendererState);
                    // Example: Xinitial 0 and Xincrement 0.5 put point 3 at X = 1.5.
                    point.UpdateXValue(xInitial + (i * xIncrement));
                    if (syncValues)
                    {
                        // Only Y is carried over from the old points; X always comes from the new
                        // origin and step.
                        point.UpdateYValue(oldPoints[i].UnscaledYValue);
                    }
                    this._xyDatPoints.Add(point);
                }
                this.OnPropertyChanged(nameof(XyDataPoints));
            }
            else
            {
                // The in-place path recomputes X from the current origin and step, and rebinds
                // each point to a fresh read-only X element and its layout Y element.
                for (int i = 0; i < numberOfPoints; i++)
                {
                    this._xyDatPoints[i].UpdateXValue(xInitial + (i * xIncrement));
                    this._xyDatPoints[i].UpdateWaveformCoordinate(
                        new WaveformVectorElementT
                        {
                            Handling = HandlingT.ro
                        },
                        yValues[i]);
                }
            }

            if (this._waveformDataBuffer[(int)ValuesIndex.Y] != null)
            {
                this.UpdateYTWaveformData(
                    this._waveformDataBuffer[(int)ValuesIndex.Y].DataPoints,
                    true);
            }
        }

        /// <summary>
        /// Key point X subscription; it reads the path from KeyPointList, which UpdateWaveform has
        /// already checked.
        /// </summary>
        private void UpdateKeyPointXParameter(Action continuation)
        {
            this.UpdateWaveformParameter(
                ValuesIndex.KeypointX,
                this._waveform.KeyPointList.Xvalues.DataArrayNodePath,
                () =>
                {
                    this.UpdateKeyPointYParameter(continuation);
                });
        }

        /// <summary>
        /// After key point Y is subscribed, the chain continues into the waveform body.
        /// </summary>
        private void UpdateKeyPointYParameter(Action continuation)
        {
            this.UpdateWaveformParameter(
                ValuesIndex.KeypointY,
                this._waveform.KeyPointList.Yvalues.DataArrayNodePath,
                () =>
                {
                    this.UpdateWaveformData(continuation);
                });
        }

        /// <summary>
        /// Subscribes the X slot when the shape has an X array path (Vertical or XY). Otherwise it
        /// unsubscribes any existing X item, tracing but not stopping on failure, and then moves on
        /// to Y.
        /// </summary>
        private void UpdateXParameter(Action continuation)
        {
            var xValueNodePath = this.DetermineXValueNodePath();
            if (xValueNodePath != null)
            {
                this.UpdateWaveformParameter(
                    ValuesIndex.FirstIndex,
                    xValueNodePath,
                    () =>
                    {
                        this.UpdateYParameter(continuation);
                    });
            }
            else if (this._dataItems[0] != null)
            {
                this.RemoveDataItem(ValuesIndex.FirstIndex, exception =>
                {
                    this.TraceException(exception);

                    this.UpdateYParameter(continuation);
                });
            }
            else
            {
                this.UpdateYParameter(continuation);
            }
        }

        /// <summary>
        /// Y counterpart of UpdateXParameter; it is the last step of the layout chain and calls the
        /// caller's continuation.
        /// </summary>
        private void UpdateYParameter(Action continuation)
        {
            var yValueNodePath = this.DetermineYValueNodePath();
            if (yValueNodePath != null)
            {
                this.UpdateWaveformParameter(ValuesIndex.Y, yValueNodePath, continuation);
            }
            else if (this._dataItems[1] != null)
            {
                this.RemoveDataItem(ValuesIndex.Y, exception =>
                {
                    this.TraceException(exception);
                    continuation();
                });
            }
            else
            {
                continuation();
            }
        }

        /// <summary>
        /// Only the Vertical and XY shapes read X from a device array. Horizontal and YT return
        /// null, and a shape with a missing or empty path traces a warning and also returns null.
        /// </summary>
        private string DetermineXValueNodePath()
        {
            var verticalWaveform = this._waveform.WaveformType as WaveformTypeVerticalT;
            if (verticalWaveform != null)
            {
                if (verticalWaveform.Xvalues == null
                    || string.IsNullOrEmpty(verticalWaveform.Xvalues.DataArrayNodePath))
                {
                    this.Trace(Frame.TraceEventTypes.Warning, "Invalid uid xml received for Vertical Waveform type.");
                    return null;
                }
                return verticalWaveform.Xvalues.DataArrayNodePath;
            }

            var xyWaveform = this._waveform.WaveformType as WaveformTypeXYT;
            if (xyWaveform != null)
            {
                if (xyWaveform.Xvalues == null
                    || string.IsNullOrEmpty(xyWaveform.Xvalues.DataArrayNodePath))
                {
                    this.Trace(Frame.TraceEventTypes.Warning, "Invalid uid xml received for XY Waveform type.");
                    return null;
                }
                return xyWaveform.Xvalues.DataArrayNodePath;
            }

            return null;
        }

        /// <summary>
        /// Horizontal, XY and YT read Y from a device array; Vertical yields null. A missing or
        /// empty path is traced and treated as no subscription.
        /// </summary>
        private string DetermineYValueNodePath()
        {
            var horizontalWaveform = this._waveform.WaveformType as WaveformTypeHorizontalT;
            if (horizontalWaveform != null)
            {
                if (horizontalWaveform.Yvalues == null
                    || string.IsNullOrEmpty(horizontalWaveform.Yvalues.DataArrayNodePath))
                {
                    this.Trace(Frame.TraceEventTypes.Warning, "Invalid uid xml received for Horizontal Waveform type.");
                    return null;
                }
                return horizontalWaveform.Yvalues.DataArrayNodePath;
            }

            var xyWaveform = this._waveform.WaveformType as WaveformTypeXYT;
            if (xyWaveform != null)
            {
                if (xyWaveform.Yvalues == null
                    || string.IsNullOrEmpty(xyWaveform.Yvalues.DataArrayNodePath))
                {
                    this.Trace(Frame.TraceEventTypes.Warning, "Invalid uid xml received for XY Waveform type.");
                    return null;
                }
                return xyWaveform.Yvalues.DataArrayNodePath;
            }

            var ytWaveform = this._waveform.WaveformType as WaveformTypeYTT;
            if (ytWaveform != null)
            {
                if (ytWaveform.Yvalues == null
                    || string.IsNullOrEmpty(ytWaveform.Yvalues.DataArrayNodePath))
                {
                    this.Trace(Frame.TraceEventTypes.Warning, "Invalid uid xml received for YT Waveform type.");
                    return null;
                }
                return ytWaveform.Yvalues.DataArrayNodePath;
            }

            return null;
        }

        /// <summary>
        /// Reconciles one slot's subscription with the requested path: no change, replace, or add.
        /// </summary>
        private void UpdateWaveformParameter(ValuesIndex valuesIndex, string nodePath, Action continuation)
        {
            var oldDataItem = this._dataItems[(int)valuesIndex];
            // No change when both are absent or the path is identical, so a layout refresh with
            // the same paths does not resubscribe.
            if ((oldDataItem == null && nodePath == null) || (oldDataItem != null && oldDataItem.NodePath == nodePath))
            {
                continuation();
            }
            else if (nodePath == null || (oldDataItem != null && oldDataItem.NodePath != nodePath))
            {
                this.RemoveDataItem(valuesIndex, exception =>
                {
                    this.TraceException(exception);
                    this.AddDataItem(valuesIndex, nodePath, continuation);
                });
            }
            else
            {
                // Reached only when the slot is empty and a path is given.
                this.AddDataItem(valuesIndex, nodePath, continuation);
            }
        }

        /// <summary>
        /// Subscribes one path in the graph's shared data item store. The slot's item, change-state
        /// info and update handler are set only in the store's callback, once the item can be
        /// looked up.
        /// </summary>
        private void AddDataItem(ValuesIndex valuesIndex, string nodePath, Action continuation)
        {
            if (nodePath == null)
            {
                continuation();
                return;
            }

            // A bad status code is only traced; whether the slot is filled depends on the lookup
            // that follows.
            var clientHandle = this._graph.DataItemStore.AddDataItem(nodePath, (statusCode) =>
            {
                if (!statusCode.IsGood())
                {
                    this.Trace(
                        Frame.TraceEventTypes.Warning,
                        "Failed to subscribe for graph waveform " + nodePath);
                }

                // The item is read back by path, so an item the store does not hold leaves the
                // slot empty while the chain still continues.
                var dataItem = this._graph.DataItemStore[nodePath];
                if (dataItem == null)
                {
                    this.Trace(
                        Frame.TraceEventTypes.Warning,
                        "Failed to subscribe for graph waveform " + nodePath);

                    continuation();
                    return;
                }

                // A fresh change-state info replaces any earlier one for this slot, and the
                // aggregate and the slot's change-state property are refreshed.
                this._dataItems[(int)valuesIndex] = dataItem;
                this._changeStateInfos[(int)valuesIndex] = new ChangeStateInfo(this._rendererState);
                this.UpdateAggregatedStatusCode();
                this.NotifyChangeStateInfoPropertyChanged(valuesIndex);

                // The lambda captures valuesIndex, so every update from this item is routed to the
                // slot it was subscribed for.
                dataItem.DataUpdated += (sender, args) =>
                {
                    this.DataItemUpdated(valuesIndex, args);
                };

                continuation();
            });
            // The handle is stored for the later RemoveDataItem call.
            this._clientHandles[(int)valuesIndex] = clientHandle;
        }

        /// <summary>
        /// Maps a slot to the property that exposes its change-state info, so bindings see that the
        /// slot's info was added or cleared.
        /// </summary>
        private void NotifyChangeStateInfoPropertyChanged(ValuesIndex valuesIndex)
        {
            switch (valuesIndex)
            {
                case ValuesIndex.FirstIndex:
                    this.OnPropertyChanged(nameof(this.XChangeStateInfo));
                    break;
                case ValuesIndex.Y:
                    this.OnPropertyChanged(nameof(this.YChangeStateInfo));
                    break;
                case ValuesIndex.KeypointX:
                    this.OnPropertyChanged(nameof(this.KeyPointXChangeStateInfo));
                    break;

                case ValuesIndex.KeypointY:
                    this.OnPropertyChanged(nameof(this.KeyPointYChangeStateInfo));
                    break;
            }
        }

        /// <summary>
        /// Clears all local state for a slot at once, then unsubscribes in the store. The
        /// continuation gets null for an empty slot or a good status, and an exception otherwise.
        /// </summary>
        private void RemoveDataItem(ValuesIndex valueIndex, Action<Exception> continuation)
        {
            var dataItem = this._dataItems[(int)valueIndex];
            var clientHandle = this._clientHandles[(int)valueIndex];
            // An empty slot is reported as success, which lets callers remove slots without
            // checking first.
            if (dataItem == null)
            {
                continuation(null);
            }
            else
            {
                // Cleanup
                this._dataItems[(int)valueIndex] = null;
                this._clientHandles[(int)valueIndex] = null;
                // Dropping the buffer and pending flag means later updates and edits cannot use
                // stale data from the old path.
                this._waveformDataBuffer[(int)valueIndex] = null;
                this._pendingUpdates[(int)valueIndex] = false;

                // Cleanup ChangeStateInfo
                this._changeStateInfos[(int)valueIndex] = null;
                this.UpdateAggregatedStatusCode();
                this.NotifyChangeStateInfoPropertyChanged(valueIndex);

                // The local state is already cleared before the store confirms, so a failed
                // removal still leaves the slot empty here.
                this._graph.DataItemStore.RemoveDataItem(clientHandle.Value, (statusCode) =>
                {
                    Exception ex = null;
                    if (statusCode.IsGood())
                    {
                        ex = null;
                    }
                    else
                    {
                        ex = new Exception("Failed to remove data item for waveform " + this._name);
                    }
                    continuation(ex);
                });
            }
        }

        /// <summary>
        /// Maps the layout's shape object to the WaveformType enum by runtime type; a null or
        /// unrecognized shape is traced and gives null, which makes UpdateWaveformData skip the
        /// body.
        /// </summary>
        private WaveformType? GetWaveformType(WaveformT waveform)
        {
            if (waveform.WaveformType == null)
            {
                this.Trace(Frame.TraceEventTypes.Warning, "waveform without type information is received.");
                return null;
            }

            if (waveform.WaveformType is WaveformTypeXYT)
            {
                return WaveformType.XY;
            }

            if (waveform.WaveformType is WaveformTypeYTT)
            {
                return WaveformType.YT;
            }

            if (waveform.WaveformType is WaveformTypeHorizontalT)
            {
                return WaveformType.Horizontal;
            }

            if (waveform.WaveformType is WaveformTypeVerticalT)
            {
                return WaveformType.Vertical;
            }

            this.Trace(
                Frame.TraceEventTypes.Warning,
                "waveform with unexpected type information is received.Type:",
                waveform.WaveformType);

            return null;
        }

        /// <summary>
        /// Converts a device array update into doubles, stores it as the slot's latest buffer,
        /// marks the slot pending and asks the graph to schedule processing; the view models are
        /// not touched here.
        /// </summary>
        private void DataItemUpdated(ValuesIndex valuesIndex, DataUpdateEventArgs args)
        {
            // Only arrays of DataValue are accepted; any other value type is ignored with a
            // warning and leaves the previous buffer in place.
            if (!(args.Value is ArrayValue<DataValue>))
            {
                this.Trace(
                    Frame.TraceEventTypes.Warning,
                    "Data update for graphs provided value of unexpected type. Expected type is ArrayValue<DataValue>.");
                return;
            }
            var arrayValue = ((ArrayValue<DataValue>)args.Value).Value;
            // convert the array value to double.
            var data = new List<double>();
            foreach (var val in arrayValue)
            {
                // Each element converts independently, so one bad element does not discard the
                // whole array.
                double doubleValue;
                try
                {
                    doubleValue = Convert.ToDouble(val.Value);
                }
                catch (Exception)
                {
                    this.Trace(
                        Frame.TraceEventTypes.Warning,
                        "Data update for graphs provided value of unexpected value. Expected ArrayValue<DataVaue> where each member is numeric.");

                    // A value that cannot be converted becomes NaN, keeping the array length and
                    // the positions of the other values.
                    doubleValue = double.NaN;
                }
                data.Add(doubleValue);
            }
            
            // Each update replaces the slot's buffer with a new object instead of changing the old
            // one.
            var currentWaveformDataBuffer = new WaveformDataBuffer { DataPoints = data, StatusCode = (Fdi.DeviceAccess.StatusCode)args.StatusCode };
            this._waveformDataBuffer[(int)valuesIndex] = currentWaveformDataBuffer;
            this._pendingUpdates[(int)valuesIndex] = true;

            // The slot's own status is updated before the aggregate is recomputed from all slots.
            this._changeStateInfos[(int)valuesIndex].StatusCode = currentWaveformDataBuffer.StatusCode;
            this.UpdateAggregatedStatusCode();

            // Applying the buffered values is left to the graph, which is expected to call
            // ProcessDataUpdate.
            this._graph.HandleDataUpdateRequest();
        }

        /// <summary>
        /// Applies every pending slot buffer to the current view models. Key point slots are
        /// applied whatever the shape; X and Y slots only where the current shape uses them.
        /// </summary>
        internal void ProcessDataUpdate()
        {
            // Returns without work when no slot has a pending update.
            if (this._pendingUpdates[0] || this._pendingUpdates[1] || this._pendingUpdates[2] || this._pendingUpdates[3])
            {
                // Since we are updating the view with latest value, consider that we are done with the 
                // pending updates.
                for (int i = 0; i < this._pendingUpdates.Length; i++)
                {
                    if (!this._pendingUpdates[i])
                    {
                        continue;
                    }

                    ValuesIndex currentValueIndex = (ValuesIndex)i;
                    var waveformDataBuffer = this._waveformDataBuffer[i];
                    //If the values update are for keypoints update the same and continue.
                    if ((currentValueIndex == ValuesIndex.KeypointX) || (currentValueIndex == ValuesIndex.KeypointY))
                    {
                        this.UpdateKeyPointsData(waveformDataBuffer.DataPoints, currentValueIndex, false);
                        continue;
                    }

                    // For YT and Horizontal only the Y slot is applied and for Vertical only the X
                    // slot; XY applies both.
                    switch (this._waveformType)
                    {
                        case WaveformType.XY:
                            this.UpdateXYWaveformData(waveformDataBuffer.DataPoints, currentValueIndex, false);
                            break;
                        case WaveformType.YT:
                            // A pending X slot under YT is not applied here, and its flag is left
                            // set.
                            if (currentValueIndex == ValuesIndex.Y)
                            {
                                this.UpdateYTWaveformData(waveformDataBuffer.DataPoints, false);
                            }
                            break;
                        case WaveformType.Horizontal:
                            if (currentValueIndex == ValuesIndex.Y)
                            {
                                this.UpdateHorizontalWaveformData(waveformDataBuffer.DataPoints, false);
                            }
                            break;
                        case WaveformType.Vertical:
                            if (currentValueIndex == ValuesIndex.FirstIndex)
                            {
                                this.UpdateVerticalWaveformData(waveformDataBuffer.DataPoints, false);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the first N buffered values onto the N X elements. Arrays shorter than the
        /// element list are ignored. clearBuffer is true when called from a layout update, so a
        /// too-short buffer is dropped there and kept when called from ProcessDataUpdate.
        /// </summary>
        private void UpdateVerticalWaveformData(List<double> newWaveformData, bool clearBuffer)
        {
            this._pendingUpdates[(int)ValuesIndex.FirstIndex] = false;

            // Example: 5 X elements and 3 values returns without updating; extra values beyond the
            // element count are ignored.
            if (this._xElements == null || this._xElements.Count > newWaveformData.Count)
            {
                if (clearBuffer)
                {
                    this._waveformDataBuffer[(int)ValuesIndex.FirstIndex] = null;
                }
                return;
            }

            for (int i = 0; i < this._xElements.Count; i++)
            {
                this._xElements[i].UpdateValue(newWaveformData[i]);
            }
        }

        /// <summary>
        /// Y counterpart of UpdateVerticalWaveformData for the horizontal shape's Y elements.
        /// </summary>
        private void UpdateHorizontalWaveformData(List<double> newWaveformData, bool clearBuffer)
        {
            this._pendingUpdates[(int)ValuesIndex.Y] = false;

            if (this._yElements == null || this._yElements.Count > newWaveformData.Count)
            {
                if (clearBuffer)
                {
                    this._waveformDataBuffer[(int)ValuesIndex.Y] = null;
                }
                return;
            }

            for (int i = 0; i < this._yElements.Count; i++)
            {
                this._yElements[i].UpdateValue(newWaveformData[i]);
            }
        }

        /// <summary>
        /// Applies Y values to the YT points; the computed X values are left alone.
        /// </summary>
        private void UpdateYTWaveformData(List<double> newWaveformData, bool clearBuffer)
        {
            this._pendingUpdates[(int)ValuesIndex.Y] = false;

            if (this._xyDatPoints == null || this._xyDatPoints.Count > newWaveformData.Count)
            {
                if (clearBuffer)
                {
                    this._waveformDataBuffer[(int)ValuesIndex.Y] = null;
                }
                return;
            }

            for (int i = 0; i < this._xyDatPoints.Count; i++)
            {
                this._xyDatPoints[i].UpdateYValue(newWaveformData[i]);
            }
        }

        /// <summary>
        /// Applies one slot (X or Y) of an XY array to the points, then checks whether all points
        /// collapsed onto one coordinate.
        /// </summary>
        private void UpdateXYWaveformData(List<double> newWaveformData, ValuesIndex valuesIndex, bool clearBuffer)
        {
            this._pendingUpdates[(int)valuesIndex] = false;

            if (this._xyDatPoints == null || this._xyDatPoints.Count > newWaveformData.Count)
            {
                if (clearBuffer)
                {
                    this._waveformDataBuffer[(int)valuesIndex] = null;
                }
                return;
            }

            for (int i = 0; i < this._xyDatPoints.Count; i++)
            {
                // The slot decides whether the array feeds the X or the Y of each point.
                if (valuesIndex == ValuesIndex.FirstIndex)
                {
                    this._xyDatPoints[i].UpdateXValue(newWaveformData[i]);
                }
                else
                {
                    this._xyDatPoints[i].UpdateYValue(newWaveformData[i]);
                }
            }

            // Runs after every successful data application, so the line type is re-evaluated with
            // the new values.
            this.SetTransparentForEqualCoordinates(this._xyDatPoints);
        }

        /// <summary>
        /// It sets LineType as LineTypeT.Transparent for the continuous equal coordinates occurring in the xydatpoints. 
        /// </summary>
        /// <param name="_xyDatPoints"> xydatpoints </param>
        private void SetTransparentForEqualCoordinates(List<WaveformCoordinateViewModel> _xyDatPoints)
        {
            // Both loops compare neighbours; a list with fewer than two points never sets the
            // equality flags, so nothing changes.
            bool isEqualX = false;
            bool isEqualY = false;
            bool isOneOfDistinctPointZeroX = false;
            bool isOneOfDistinctPointZeroY = false;
            if (_xyDatPoints != null && this._waveform != null)
            {
                // isEqualX ends true only if every adjacent pair of X values matches. The zero
                // flag is set when a matching pair is zero, which means all X values are zero.
                for (int i = 0; i < _xyDatPoints.Count() - 1; i++)
                {
                    var currentX = _xyDatPoints[i].UnscaledXValue;
                    var nextX = _xyDatPoints[i + 1].UnscaledXValue;
                    if (currentX == nextX)
                    {
                        isEqualX = true;
                        if (currentX == 0)
                        {
                            isOneOfDistinctPointZeroX = true;
                        }
                    }
                    else
                    {
                        isEqualX = false;
                        break;
                    }
                }
                for (int i = 0; i < _xyDatPoints.Count() - 1; i++)
                {
                    var currentY = _xyDatPoints[i].UnscaledYValue;
                    var nextY = _xyDatPoints[i + 1].UnscaledYValue;
                    if (currentY == nextY)
                    {
                        isEqualY = true;
                        if (currentY == 0)
                        {
                            isOneOfDistinctPointZeroY = true;
                        }
                    }
                    else
                    {
                        isEqualY = false;
                        break;
                    }
                }
                // Fires only when all points share one X and one Y, except when that point is the
                // origin. Example: three points (2, 5) all alike trigger it; three points (0, 0)
                // do not.
                if (isEqualX && isEqualY && !(isOneOfDistinctPointZeroX && isOneOfDistinctPointZeroY))
                {
                    // The view property takes the layout's declared line type, or NoneNoLine when
                    // none is declared, while the layout object's own LineType is then set to
                    // Transparent.
                    this.LineType = this._waveform.LineTypeSpecified ? this._waveform.LineType : LineTypeT.NoneNoLine;
                    this._waveform.LineType = LineTypeT.Transparent;
                }
            }
        }

        /// <summary>
        /// Key point counterpart of the point updaters: the slot selects X or Y, and a buffer
        /// shorter than the key point list is skipped.
        /// </summary>
        private void UpdateKeyPointsData(List<double> newWaveformData, ValuesIndex valuesIndex, bool clearBuffer)
        {
            this._pendingUpdates[(int)valuesIndex] = false;

            if (this._keyPoints == null || this._keyPoints.Count > newWaveformData.Count)
            {
                if (clearBuffer)
                {
                    this._waveformDataBuffer[(int)valuesIndex] = null;
                }
                return;
            }

            for (int i = 0; i < this._keyPoints.Count; i++)
            {
                if(valuesIndex == ValuesIndex.KeypointX)
                {
                    this._keyPoints[i].UpdateXValue(newWaveformData[i]);
                }
                else
                {
                    this._keyPoints[i].UpdateYValue(newWaveformData[i]);
                }
            }
        }

        /// <summary>
        /// Sets the aggregate status to that of the slot with the greatest ChangeState. If no slot
        /// rises above NotModified the status code's default value is used.
        /// </summary>
        private void UpdateAggregatedStatusCode()
        {
            var statusCode = default(Fdi.DeviceAccess.StatusCode);
            var changeState = ChangeState.NotModified;
            foreach (var changeStateInfo in this._changeStateInfos)
            {
                // The strict comparison keeps the earliest slot when two share the highest
                // ChangeState.
                if (changeStateInfo != null && changeState < changeStateInfo.ChangeState)
                {
                    changeState = changeStateInfo.ChangeState;
                    statusCode = changeStateInfo.StatusCode;
                }
            }
            // Only the status code is copied to the aggregate; its own ChangeState is not set
            // here.
            this._changeStateInfoInfo.StatusCode = statusCode;
        }

        /// <summary>
        /// Runs the waveform's refresh actions in one of two ways. When the caller is already
        /// running actions it returns a description for the caller to run; otherwise it runs the
        /// list itself and returns null. Waveforms with no refresh actions, or not yet initialized,
        /// pass straight through to the continuation.
        /// </summary>
        public ActionExecutionInfo Refresh(Func<bool, ActionExecutionInfo> continuation, bool isActionExecutionStarted)
        {
            // An uninitialized waveform or an empty refresh list forwards the caller's flag
            // unchanged.
            if (!this._initializationSucceeded
                || this._waveform.RefreshActionList == null
                || this._waveform.RefreshActionList.Action == null
                || this._waveform.RefreshActionList.Action.Length == 0)
            {
                return continuation(isActionExecutionStarted);
            }
            else if (isActionExecutionStarted)
            {
                // The first action's name and help label the whole list; the caller runs it as an
                // implicit action.
                return new ActionExecutionInfo(
                    this._waveform.RefreshActionList.Action[0].Name,
                    this._waveform.RefreshActionList.Action[0].Help,
                    this._waveform.RefreshActionList.Action,
                    ActionType.ImplicitAction,
                    succeeded =>
                    {
                        if (!succeeded)
                        {
                            this.Trace(
                                Frame.TraceEventTypes.Warning,
                                "Failed to execute refresh action for graph waveform {0}.",
                                this._name);
                        }

                        // A failed refresh is only traced; the continuation always receives true,
                        // so the chain continues.
                        return continuation(true);
                    });
            }
            else
            {
                // The continuation's result goes back to the action runner, so this branch returns
                // null to the caller.
                this._graph.DeviceContext.ExecuteActionList(
                    this._waveform.RefreshActionList,
                    succeeded =>
                    {
                        if (!succeeded)
                        {
                            this.Trace(
                                Frame.TraceEventTypes.Warning,
                                "Failed to execute refresh action for graph waveform {0}.",
                                this._name);
                        }

                        return continuation(true);
                    });
                return null;
            }
        }

        #endregion

        #region IWaveformViewModel implementation

        #region Proerties related to View

        /// <summary>
        /// Fixed at construction from the first layout; later UpdateWaveform calls do not change
        /// it.
        /// </summary>
        public string Name
        {
            get { return this._name; }
        }

        /// <summary>
        /// Each setter below raises PropertyChanged only on a real change, so repeated layout
        /// updates with the same values stay silent.
        /// </summary>
        public bool IsVisible
        {
            get { return this._isVisible; }
            private set
            {
                if (this._isVisible != value)
                {
                    this._isVisible = value;
                    this.OnPropertyChanged(nameof(IsVisible));
                }
            }
        }

        public bool Emphasis
        {
            get { return this._emphasis; }
            private set
            {
                if (this._emphasis != value)
                {
                    this._emphasis = value;
                    this.OnPropertyChanged(nameof(Emphasis));
                }
            }
        }

        /// <summary>
        /// Nullable comparison done by hand: null to null and equal colours are no-ops; any other
        /// change raises LineColor.
        /// </summary>
        public Color? LineColor
        {
            get { return this._lineColor; }
            private set
            {
                if (!this._lineColor.HasValue && !value.HasValue)
                {
                    return;
                }
                if (this._lineColor.HasValue && value.HasValue && this._lineColor.Value == value.Value)
                {
                    return;
                }
                this._lineColor = value;
                this.OnPropertyChanged(nameof(LineColor));
            }
        }

        public string LineColorName
        {
            get { return this._lineColorName; }
            private set
            {
                if (this._lineColorName != value)
                {
                    this._lineColorName = value;
                    this.OnPropertyChanged(nameof(LineColorName));
                }
            }
        }

        public LineTypeT? LineType
        {
            get { return this._lineType; }
            private set
            {
                if(this._lineType != value)
                {
                    this._lineType = value;
                    this.OnPropertyChanged(nameof(LineType));
                }
            }
        }

        public IAxisViewModel VerticalAxis
        {
            get { return this._verticalAxis; }
        }

        /// <summary>
        /// The private setter lets UpdateWaveformData announce shape changes; the backing field is
        /// read directly elsewhere.
        /// </summary>
        public WaveformType WaveformType
        {
            get { return this._waveformType; }
            private set
            {
                if (this._waveformType == value)
                {
                    return;
                }
                this._waveformType = value;
                this.OnPropertyChanged(nameof(WaveformType));
            }
        }


        /// <summary>
        /// Read from the current layout, so it reflects the latest UpdateWaveform call.
        /// </summary>
        public HandlingT Handling
        {
            get { return this._waveform.Handling; }
        }

        /// <summary>
        /// Read-only when the base reports restricted access or the layout marks the waveform ro.
        /// </summary>
        public bool IsReadOnly
        {
            get { return IsAccessRestricted || Handling == HandlingT.ro; }
        }

        /// <summary>
        /// The per-slot getters return null while their slot has no subscription.
        /// </summary>
        public IChangeStateInfo XChangeStateInfo
        {
            get { return this._changeStateInfos[(int)ValuesIndex.FirstIndex]; }
        }

        public IChangeStateInfo YChangeStateInfo 
        { 
            get { return this._changeStateInfos[(int)ValuesIndex.Y]; }
        }

        public IChangeStateInfo KeyPointXChangeStateInfo
        {
            get { return this._changeStateInfos[(int)ValuesIndex.KeypointX]; }
        }

        public IChangeStateInfo KeyPointYChangeStateInfo
        {
            get { return this._changeStateInfos[(int)ValuesIndex.KeypointY]; }
        }

        public IChangeStateInfo ChangeStateInfo
        {
            get { return this._changeStateInfoInfo; }
        }

        /// <summary>
        /// These expose the lists themselves, so a rebuild is seen only through the matching
        /// property change raised by the update methods.
        /// </summary>
        public IEnumerable<IWaveformElementViewModel> X
        {
            get { return this._xElements; }
        }

        public IEnumerable<IWaveformElementViewModel> Y
        {
            get { return this._yElements; }
        }

        public IEnumerable<IWaveformCoordinateViewModel> KeyPoints
        {
            get { return this._keyPoints; }
        }

        public IEnumerable<IWaveformCoordinateViewModel> XyDataPoints
        {
            get { return this._xyDatPoints; }
        }

        #endregion

        #region Modification related

        /// <summary>
        /// The stage of the waveform's edit; its points and values pass it on to the data grid's text boxes.
        /// </summary>
        internal ModificationState ModificationState
        {
            get { return this._modificationState; }
        }

        /// <summary>
        /// First edit step; the state becomes ModificationPending only if the graph accepted the
        /// pending state. The error is passed on either way.
        /// </summary>
        internal void PrepareModification(Action<Exception> continuation)
        {
            this._graph.EnterModificationPendingState((exception) =>
            {
                if (exception == null)
                {
                    this._modificationState = ModificationState.ModificationPending;
                }
                continuation(exception);
            });
        }

        /// <summary>
        /// Abandons an edit without writing: it clears the status, marks the edit failed,
        /// re-enables the graph and leaves the pending state. It does not call
        /// UnlockDeviceIfLocked.
        /// </summary>
        internal void FailModification()
        {
            this._rendererState.ShowStatus(StatusCode.None);
            this._modificationState = ModificationState.ModificationFailed;
            this._graph.IsEnabled = true;
            this._graph.ExitModificationPendingState();
        }

        /// <summary>
        /// Writes one slot's edited values to the device. It locks the device, writes the whole
        /// array for that slot's node and unlocks, and every stage ends in either the success path
        /// in WriteCompleted or CompletingModificationFailed.
        /// </summary>
        internal void CompleteModification(ValuesIndex valuesIndex, Action<Exception> continuation)
        {
            // Writes are refused once uninitialization has started, because the subscriptions may
            // already be gone.
            if (this._uninitializationRequested)
            {
                this._modificationState = ModificationState.ModificationFailed;
                continuation(new InvalidOperationException("Waveform modification is not allowed while graph is uninitializing"));
                return;
            }

            // The graph is disabled for the duration of the write, and the success and failure
            // paths re-enable it.
            this._modificationState = ModificationState.CompletingModification;
            this._graph.IsEnabled = false;

            // The values are captured before locking, so edits made after this point are not part
            // of this write.
            var valuesToWrite = this.GetModifiedWaveformData(valuesIndex);

            try
            {
                this._rendererState.ShowStatus(StatusCode.CompletingModification, this._waveform.Label);
                // A synchronous throw from BeginInitLock is reported the same way as a failed
                // lock.
                this._graph.DeviceContext.EditContext.AccessControl.BeginInitLock(
                        this._deviceNodeSpecifier,
                        null,
                        ar => this.InitLockCompleted(ar, valuesIndex, valuesToWrite, continuation),
                        null);
            }
            catch (Exception ex)
            {
                this.TraceError("Completing modification failed: Waveform " + this._waveform.Name + ". Exception: " + ex.Message);

                this._rendererState.ShowStatus(StatusCode.FailedToAcquireLock, this._waveform.Name);
                this._rendererState.ShowMessageBox(MessageBoxKind.FailedToAcquireLock, this._waveform.Name);
                this.CompletingModificationFailed(ex, continuation);
            }
        }

        /// <summary>
        /// Lock callbacks are posted to the renderer's dispatcher, so EndInitLock, the write setup
        /// and the UI status updates all run there.
        /// </summary>
        private void InitLockCompleted(IAsyncResult result, ValuesIndex valuesIndex, IEnumerable<double> valuesToWrite, Action<Exception> continuation)
        {
            this._rendererState.Dispatcher.BeginInvoke(
                new Action(
                    () =>
                    {
                        try
                        {
                            // EndInitLock surfaces the lock failure; in that case _deviceIsLocked
                            // stays false, so the failure path does not try to unlock.
                            this._graph.DeviceContext.EditContext.AccessControl.EndInitLock(result);
                        }
                        catch (Exception exception)
                        {
                            this._rendererState.ShowStatus(StatusCode.FailedToAcquireLock, this._waveform.Name);
                            this._rendererState.ShowMessageBox(MessageBoxKind.FailedToAcquireLock, this._waveform.Name);
                            this.CompletingModificationFailed(exception, continuation);
                            return;
                        }

                        try
                        {
                            // The lock flag is set before the write is built, so any later failure
                            // path releases the lock.
                            this._deviceIsLocked = true;
                            var dataValues = new FdiList<DataValue>();
                            dataValues.AddRange(
                                valuesToWrite.Select(
                                    valueToWrite =>
                                    {
                                        return new DoubleValue(valueToWrite);
                                    }).ToArray<DataValue>());
                            var value = new ArrayValue<DataValue>(dataValues);
                            // The target is the node path of the slot's currently subscribed item,
                            // and the online flag comes from the renderer context.
                            var writeSpecifier = new WriteSpecifier(
                                new NodeSpecifier(
                                    this._dataItems[(int)valuesIndex].NodePath,
                                    this._rendererState.Context == Context.Online),
                                value);
                            // Only one write specifier is sent, and WriteCompleted expects exactly
                            // one result back.
                            this._graph.DeviceContext.EditContext.DeviceModel.BeginWrite(
                                new FdiList<WriteSpecifier>(writeSpecifier),
                                true,
                                ar => this.WriteCompleted(ar, valuesIndex, continuation),
                                null);
                        }
                        catch (Exception exception)
                        {
                            this._rendererState.ShowStatus(StatusCode.WritingParameterToServerFailed, this._waveform.Name);
                            this._rendererState.ShowMessageBox(MessageBoxKind.FailedToModifyWaveform, this._waveform.Name);
                            this.CompletingModificationFailed(exception, continuation);
                        }
                    }));
        }

        /// <summary>
        /// Completes the write on the dispatcher. A result counts as good only if there is exactly
        /// one, its code is good and it carries no inner error text.
        /// </summary>
        private void WriteCompleted(IAsyncResult result, ValuesIndex valuesIndex, Action<Exception> continuation)
        {
            this._rendererState.Dispatcher.BeginInvoke(
                new Action(
                    () =>
                    {
                        try
                        {
                            var writeResults = this._graph.DeviceContext.EditContext.DeviceModel.EndWrite(result);
                            // Any inner error text marks the write as failed even when the result
                            // code is good.
                            if (writeResults == null
                                || writeResults.Count != 1
                                || writeResults[0] == null
                                || !writeResults[0].ResultCode.IsGood()
                                || (writeResults[0].InnerErrorInfo != null && writeResults[0].InnerErrorInfo.ErrorText != null && writeResults[0].InnerErrorInfo.ErrorText.Text != null))
                            {
                                this._rendererState.ShowStatus(StatusCode.WritingParameterToServerFailed, this._waveform.Name);
                                this._rendererState.ShowMessageBox(MessageBoxKind.FailedToModifyWaveform, this._waveform.Name);
                                this.CompletingModificationFailed(
                                    new FdiUnexpectedErrorException("Invalid write results received. " + writeResults),
                                    continuation);
                                return;
                            }

                            // The slot's status reflects the write result until the next data
                            // update replaces it.
                            this._changeStateInfos[(int)valuesIndex].StatusCode = writeResults[0].ResultCode;
                            this.UpdateAggregatedStatusCode();

                            // On success the lock is released and the graph is re-enabled before
                            // the caller hears about it.
                            this.UnlockDeviceIfLocked();
                            this._rendererState.ShowStatus(StatusCode.None);
                            this._modificationState = ModificationState.None;
                            this._graph.IsEnabled = true;
                            this._graph.ExitModificationPendingState();
                            continuation(null);
                        }
                        catch (Exception exception)
                        {
                            this._rendererState.ShowStatus(StatusCode.WritingParameterToServerFailed, this._waveform.Name);
                            this._rendererState.ShowMessageBox(MessageBoxKind.FailedToModifyWaveform, this._waveform.Name);
                            this.CompletingModificationFailed(exception, continuation);
                        }
                    }));
        }

        /// <summary>
        /// Common failure exit: it releases any lock, marks the edit failed, re-enables the graph,
        /// leaves the pending state and reports the exception.
        /// </summary>
        private void CompletingModificationFailed(Exception ex, Action<Exception> continuation)
        {
            this.UnlockDeviceIfLocked();
            this._modificationState = ModificationState.ModificationFailed;
            this._graph.IsEnabled = true;
            this._graph.ExitModificationPendingState();
            continuation(ex);
        }

        /// <summary>
        /// Releases the lock taken for a write. Errors are raised through the renderer's unhandled
        /// exception event as non-terminating and are not passed to the edit continuation.
        /// </summary>
        private void UnlockDeviceIfLocked()
        {
            if (this._deviceIsLocked)
            {
                try
                {
                    // The flag is cleared before BeginExitLock, so even if that call throws, a
                    // later call does not try to unlock again.
                    this._deviceIsLocked = false;
                    this._graph.DeviceContext.EditContext.AccessControl.BeginExitLock(
                        this._deviceNodeSpecifier,
                        ar =>
                        {
                            this._rendererState.Dispatcher.BeginInvoke(
                                new Action(
                                    () =>
                                    {
                                        try
                                        {
                                            this._graph.DeviceContext.EditContext.AccessControl.EndExitLock(ar);
                                        }
                                        catch (Exception exception)
                                        {
                                            // EndExitLock also runs on the dispatcher; its failure
                                            // cannot change the edit result, which has already
                                            // been reported.
                                            this._rendererState.RaiseUnhandledExceptionEvent(this, new UnhandledExceptionEventArgs(exception, false));
                                        }
                                    }));
                        },
                        null);
                }
                catch (Exception ex)
                {
                    this._rendererState.RaiseUnhandledExceptionEvent(this, new UnhandledExceptionEventArgs(ex, false));
                }
            }
        }

        /// <summary>
        /// Collects the unscaled values to write for one slot from the view models that display it.
        /// It returns null for key point slots without key points, or for an unknown slot.
        /// </summary>
        private IEnumerable<double> GetModifiedWaveformData(ValuesIndex valuesIndex)
        {
            switch (valuesIndex)
            {
                case ValuesIndex.KeypointX:
                case ValuesIndex.KeypointY:
                    {
                        if (this._keyPoints == null)
                        {
                            return null;
                        }
                        
                        return this._keyPoints
                            .Select(
                                keyPoint =>
                                {
                                    return valuesIndex == ValuesIndex.KeypointX ? keyPoint.UnscaledXValue : keyPoint.UnscaledYValue;
                                })
                            .ToList();
                    }
                case ValuesIndex.FirstIndex:
                    {
                        // Vertical shapes edit X through the element list and send exactly those
                        // values.
                        if (this._waveformType == WaveformType.Vertical)
                        {
                            return this._xElements
                                .Select(x => x.CurrentUnscaledValue)
                                .ToList();
                        }
                        // For XY and YT, the edited X values are padded from the last device array
                        // so the device receives the full length.
                        return PrepareWaveformDataToTransfer(
                            this._xyDatPoints.Select(x => x.UnscaledXValue).ToList(),
                            valuesIndex);
                    }
                case ValuesIndex.Y:
                    {
                        if (this._waveformType == WaveformType.Horizontal)
                        {
                            return this._yElements
                                .Select(x => x.CurrentUnscaledValue)
                                .ToList();
                        }
                        return PrepareWaveformDataToTransfer(
                            this._xyDatPoints.Select(x => x.UnscaledYValue).ToList(),
                            valuesIndex);
                    }
            }

            return null;
        }

        /// <summary>
        /// Pads the edited values with the trailing values of the last device array so the write
        /// does not shorten it. Example: a buffer of 10 values and 6 edited points gives the 6
        /// edits followed by buffer values 6 to 9.
        /// </summary>
        private IEnumerable<double> PrepareWaveformDataToTransfer(List<double> modifiedData, ValuesIndex valuesIndex)
        {
            var waveformDataToSave = this._waveformDataBuffer[(int)valuesIndex]?.DataPoints;
            // With no buffer, or a buffer shorter than the edited list, the edits are sent
            // unchanged.
            if (waveformDataToSave == null || waveformDataToSave.Count < modifiedData.Count)
            {
                return modifiedData;
            }

            var presentPointsCount = waveformDataToSave.Count;
            var modifiedPointsCount = modifiedData.Count;
            if (presentPointsCount == modifiedPointsCount)
            {
                return modifiedData;
            }

            for (int pointIndex = modifiedPointsCount; pointIndex < presentPointsCount; pointIndex++)
            {
                modifiedData.Add(waveformDataToSave[pointIndex]);
            }

            // The buffer now holds the padded list, so the next edit and any reapplication use the
            // written values.
            var currentWaveformDataBuffer = this._waveformDataBuffer[(int)valuesIndex];
            currentWaveformDataBuffer.DataPoints = modifiedData;

            return modifiedData;
        }

        #endregion

        #endregion

        /// <summary>
        /// Returns the name fixed at construction.
        /// </summary>
        public override string ToString()
        {
            return this._name;
        }

        /// <summary>
        /// Parses the layout's colour text with WPF's ColorConverter. Empty text gives null
        /// silently; text that cannot be parsed gives null and a warning. Example: "Red" yields a
        /// Color.
        /// </summary>
        private Color? GetWaveformLineColor(WaveformT waveform)
        {
            if (string.IsNullOrEmpty(waveform.LineColor))
            {
                return null;
            }

            Color? lineColor;
            try
            {
                // ConvertFromString throws on unparseable text; the catch turns that into null so
                // a bad colour does not stop the layout update.
                lineColor = ColorConverter.ConvertFromString(waveform.LineColor) as Color?;
            }
            catch (Exception)
            {
                // ignore the exception.
                lineColor = null;
            }

            if (!lineColor.HasValue)
            {
                this.Trace(
                    Frame.TraceEventTypes.Warning,
                    "Invalid LineColor value recevied for waveform. Waveform:{0}, LineColor:{1}",
                    waveform,
                    waveform.LineColor);
            }

            return lineColor;
        }

        /// <summary>
        /// Lets removal callbacks pass their possibly null exception without checking; null is
        /// ignored.
        /// </summary>
        private void TraceException(Exception exception)
        {
            if (exception != null)
            {
                this.TraceError(exception.Message);
            }
        }

        /// <summary>
        /// Errors are written at warning level, with the message passed as a format argument.
        /// </summary>
        private void TraceError(string message)
        {
            this.Trace(Frame.TraceEventTypes.Warning, string.Empty, message);
        }

        /// <summary>
        /// Last device array and its status for one slot; it is kept between updates so layout
        /// rebuilds can reapply values and writes can pad shorter edits.
        /// </summary>
        private class WaveformDataBuffer
        {
            public List<double> DataPoints { get; set; }

            public Fdi.DeviceAccess.StatusCode StatusCode { get; set; }
        }
    }
}
