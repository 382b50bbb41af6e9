/*
 * Imports one package into a Catalog, then feeds three packages into a PreparationsStepViewModel:
 * a new one, one with another device model, and the already imported file. Each item is loaded
 * from the services' read result and given the conflicts the conflict service finds for it. The
 * test then answers the open items one by one while following the step's resolved and allowed
 * counts and its state.
 */
using System.IO;
using System.Linq;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Solutions;
using ZenbeFen.DtmManager.Solutions.Tests;
using ZenbeFen.DtmManager.View.ViewModels.Import;
using ZenbeFen.DtmManager.View.ViewModels.Import.PackageSteps;
using Xunit;

namespace ZenbeFen.DtmManager.View.Tests
{
    /// <summary>
    /// The preparations step of the package import wizard over packages read by the services (behind the licence
    /// check, as the service tests read them): each package's question is asked, a package that cannot be imported
    /// is refused, and the step is complete once every package has an answer and one is accepted.
    /// </summary>
    public class PackageWizardTests
    {
        [Fact]
        public void PreparationsAskForEachConflictAndCompleteWhenAllAreAnswered()
        {
            using (var catalog = new Catalog())
            {
                // This package is imported first so that adding the same file again below meets an
                // already-imported conflict.
                var imported = FdiPackageFile.Write(Path.Combine(catalog.DataPath, "old"), "old", deviceModel: 0x2C);
                Assert.True(Packages.Import(catalog, imported).IsSuccess);
                var step = new PreparationsStepViewModel(null, new EventAggregator());

                var incoming = Path.Combine(catalog.DataPath, "in");
                // The array order fixes Items[0], Items[1] and Items[2] as fresh, other and again
                // for the deconstruction below.
                foreach (var file in new[] { FdiPackageFile.Write(incoming, "new"), FdiPackageFile.Write(incoming, "other", deviceModel: 0x2D), imported })
                {
                    var package = new PackageInfoViewModel(file);
                    step.Items.Add(package);
                    package.LoadPackage(Packages.Read(catalog, file));
                    package.AddConflicts(catalog.Get<IPackageConflictsService>().FindConflicts(package.PackageInfo));
                }
                var (fresh, other, again) = (step.Items[0], step.Items[1], step.Items[2]);

                Assert.Equal(ResolveStateType.Confirm, fresh.ResolveStateType);
                Assert.True(fresh.UserCanChangeState);
                Assert.False(again.UserCanChangeState);
                Assert.Equal("The package is already imported", again.StateMessage);
                // Before any answer only the refused package counts as resolved, and it does not
                // count as allowed.
                Assert.Equal((1, 0), (step.ResolvedCount, step.AllowCount));
                Assert.Equal(StepState.Uncomplete, step.State);

                fresh.ResolveState = TriState.Allow;

                // Allowing fresh raises resolved to 2 and allowed to 1, but other is still open,
                // so the step stays Uncomplete.
                Assert.Equal((2, 1), (step.ResolvedCount, step.AllowCount));
                Assert.Equal(StepState.Uncomplete, step.State);
                Assert.All(fresh.GetAnswers(), answer => Assert.Equal(TriState.Allow, answer.ResolveState));
                Assert.Equal(ImportPackageImage.Success, fresh.ImportPackageImage);

                other.ResolveState = TriState.Deny;

                Assert.Equal((3, 1), (step.ResolvedCount, step.AllowCount));
                // With all three resolved and one allowed, the step turns Complete; a deny still
                // counts as resolved.
                Assert.Equal(StepState.Complete, step.State);
                Assert.Equal(TriState.Deny, other.GetAnswers().First().ResolveState);
                Assert.Equal(ImportPackageImage.Failed, other.ImportPackageImage);
            }
        }
    }
}
