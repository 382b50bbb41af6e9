/*
 * Tracks one drag over a drop target: the dragged file paths, the kind of entity being dragged,
 * and a cached yes/no on whether those files suit that kind. A caller sets the files and the
 * entity type as the drag starts, then asks AreDraggedObjectsCorrect, which asks DragHelper once
 * and reuses the answer until the type is set again. On drop, ImportFiles filters the paths by
 * extension and publishes an event naming the view to show; LeaveDrag clears the files and
 * publishes "LeaveDrag".
 */
namespace ZenbeFen.DtmManager.View.ViewModels.Import
{
    using Environment.Interfaces;
    using Environment.Mvvm;
    using Helpers;
    using System;
    using System.Collections.Generic;
    using System.Linq;


    public class DragAndDropControlViewModel : BaseCompositeViewModel
    {
        #region fields

        private DraggedEntityType _DraggedEntityType;
        /// <summary>
        /// Null means no verdict has been computed for the current entity type yet.
        /// </summary>
        private bool? _AreDraggedFilesCorrect;
        private List<string> _Files;

        #endregion // fields


        #region UI-bound properties

        public DraggedEntityType DraggedEntityType { get => _DraggedEntityType; private set => SetProperty(ref _DraggedEntityType, value); }

        #endregion // UI-bound properties


        #region ctor

        public DragAndDropControlViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator) : base(loggerFacade, eventAggregator)
        {

        }

        #endregion // ctor


        #region public methods
        /// <summary>
        /// Does not reset the cached verdict, so after new files, SetDraggedEntityType must be
        /// called for the check to run again.
        /// </summary>
        public void SetDraggedFiles(List<string> files) => _Files = files;

        public void SetDraggedEntityType(DraggedEntityType draggedEntityType)
        {
            DraggedEntityType = draggedEntityType;
            // Clearing the cache here makes the next AreDraggedObjectsCorrect call recompute the
            // verdict for the new type.
            _AreDraggedFilesCorrect = null;
        }

        public void LeaveDrag()
        {
            _Files = null;
            EventAggregator.Publish("LeaveDrag", null);
        }

        public bool AreDraggedObjectsCorrect()
        {
            if (!_AreDraggedFilesCorrect.HasValue)
            {
                _AreDraggedFilesCorrect = DragHelper.AreFilesCorrectForDragging(_Files, DraggedEntityType);
            }

            return _AreDraggedFilesCorrect.Value;
        }

        public void ImportFiles()
        {
            // Nothing is published if no files were set or LeaveDrag has cleared them.
            if (_Files == null)
            {
                return;
            }

            switch (DraggedEntityType)
            {
                case DraggedEntityType.Package:
                    // Keeps every ".fdix" path in any letter case; the event is still published if
                    // this list is empty.
                    List<string> packageFiles = _Files.Where(f => f.EndsWith(".fdix", StringComparison.InvariantCultureIgnoreCase)).ToList();
                    EventAggregator.Publish("ShowDroppedPackagesView", packageFiles);
                    break;
                case DraggedEntityType.License:
                    // Only the first ".idtml" path is sent, and the payload is null when none
                    // matches.
                    string licenseFile = _Files.FirstOrDefault(f => f.EndsWith(".idtml", StringComparison.InvariantCultureIgnoreCase));
                    EventAggregator.Publish("ShowDroppedLicensesView", licenseFile);
                    break;
                default:
                    break;
            }
        }

        #endregion // public methods
    }
}
