/*
 * Drives DragAndDropControlViewModel without a UI. Overlay builds it with an event aggregator that
 * records what is published under the two import messages, and with a logger that discards
 * everything. It then sets the dragged entity type and files and returns the view model together
 * with the recorded messages. Tests check AreDraggedObjectsCorrect and what ImportFiles publishes.
 */
using System.Collections.Generic;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Solutions;
using ZenbeFen.DtmManager.View.Helpers;
using ZenbeFen.DtmManager.View.ViewModels.Import;
using Xunit;

namespace ZenbeFen.DtmManager.View.Tests
{
    /// <summary>
    /// Files dragged onto the device type list or the licence list: whether the drop is allowed, and what the drop
    /// hands to the import wizards.
    /// </summary>
    public class DragAndDropTests
    {
        private static (DragAndDropControlViewModel, Dictionary<string, object>) Overlay(DraggedEntityType type, params string[] files)
        {
            var events = new EventAggregator();
            var published = new Dictionary<string, object>();
            foreach (var message in new[] { "ShowDroppedPackagesView", "ShowDroppedLicensesView" })
                events.Subscribe(message, arg => published[message] = arg, true);
            var overlay = new DragAndDropControlViewModel(new ConsoleLessLogger(), events);
            overlay.SetDraggedEntityType(type);
            overlay.SetDraggedFiles(new List<string>(files));
            return (overlay, published);
        }

        [Fact]
        public void DroppedPackagesGoToThePackageImport()
        {
            var (overlay, published) = Overlay(DraggedEntityType.Package, "/in/a.fdix", "/in/B.FDIX");

            Assert.True(overlay.AreDraggedObjectsCorrect());
            overlay.ImportFiles();

            // The extension check ignores case, so B.FDIX is accepted, and the whole file list is
            // published in drop order.
            Assert.Equal(new List<string> { "/in/a.fdix", "/in/B.FDIX" }, published["ShowDroppedPackagesView"]);
            Assert.False(published.ContainsKey("ShowDroppedLicensesView"));
        }

        [Fact]
        public void ADroppedLicenceGoesToTheLicenceImport()
        {
            var (overlay, published) = Overlay(DraggedEntityType.License, "/in/library.idtml", "/in/older.IDTML");

            Assert.True(overlay.AreDraggedObjectsCorrect());
            overlay.ImportFiles();

            // For licences only the first file is published, as a single path rather than a list.
            Assert.Equal("/in/library.idtml", published["ShowDroppedLicensesView"]);
        }

        [Fact]
        public void OnlyFilesOfTheListsKindMayBeDropped()
        {
            // Mixed file kinds, a package dropped on the licence list and a drop with no files are
            // all refused.
            Assert.False(Overlay(DraggedEntityType.Package, "/in/a.fdix", "/in/notes.txt").Item1.AreDraggedObjectsCorrect());
            Assert.False(Overlay(DraggedEntityType.License, "/in/a.fdix").Item1.AreDraggedObjectsCorrect());
            Assert.False(Overlay(DraggedEntityType.Package).Item1.AreDraggedObjectsCorrect());

            var (overlay, published) = Overlay(DraggedEntityType.Package, "/in/a.fdix");
            // After LeaveDrag, ImportFiles publishes nothing, even for a valid package.
            overlay.LeaveDrag();
            overlay.ImportFiles();
            Assert.Empty(published);
        }

        /// <summary>
        /// Discards every log call, so the view model needs no log target.
        /// </summary>
        private sealed class ConsoleLessLogger : ILoggerFacade
        {
            public void Error(string message, System.Exception exception = null) { }
            public void Info(string message, System.Exception exception = null) { }
            public void Warn(string message, System.Exception exception = null) { }
            public void Debug(string message, System.Exception exception = null) { }
        }
    }
}
