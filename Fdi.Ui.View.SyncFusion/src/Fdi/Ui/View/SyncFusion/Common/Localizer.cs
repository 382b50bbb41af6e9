/*
 * Returns the view model's localized text for a resource key, or the key's own name when the
 * lookup gives no non-empty string.
 */
using Fdi.Ui.ViewModel;
using System;

namespace Fdi.Ui.View.SyncFusion.Common;

internal static class Localizer
{
    public static string GetLocalizedString(IViewModelBase viewModel, ResourceKey resourceKey)
    {
        var text = viewModel.LocalizedResources[resourceKey] as string;

        if (!String.IsNullOrEmpty(text))
        {
            return text;
        }

        return resourceKey.ToString();
    }
}
