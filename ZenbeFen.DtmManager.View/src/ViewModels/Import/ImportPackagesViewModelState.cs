/*
 * Holds a snapshot of an import run: the current step index, the success and failure counts and
 * the package items.
 */
using System.Collections.Generic;

namespace ZenbeFen.DtmManager.View.ViewModels.Import
{
    internal class ImportPackagesViewModelState
    {
        public int CurrentStepIndex { get; set; }
        public int SuccessCount { get; set; }
        public int FailureCount { get; set; }
        public ICollection<PackageInfoViewModel> Items { get; set; }
    }
}
