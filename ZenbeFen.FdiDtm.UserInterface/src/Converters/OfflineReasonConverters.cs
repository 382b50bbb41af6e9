/*
 * Turns an OfflineReason into WPF binding values for its identity-check details: whether the
 * details area shows, the detail list itself, and a brush that colors each detail's match result.
 * Input that is not the expected type yields a fallback value rather than an exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using ZenbeFen.FdiDtm.CommunicationManagement;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Fdt.Dtm.CommonComponent.UserInterface;
using ZenbeFen.FdiDtm.ProtocolSupport;

namespace ZenbeFen.FdiDtm.UserInterface.Converters
{
    [ValueConversion(typeof(OfflineReason), typeof(Visibility))]
    public sealed class OfflineReasonToIdentCheckDetailsVisibilityConverter : ValueConverter<OfflineReasonToIdentCheckDetailsVisibilityConverter>
    {
        [SuppressMessage("ReSharper", "HeapView.PossibleBoxingAllocation")]
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            (value as OfflineReason)?.IdentCheckDetails != null ? Visibility.Visible : Visibility.Hidden;
    }

    [ValueConversion(typeof(OfflineReason), typeof(IEquatable<IdentCheckDetail>))]
    public sealed class OfflineReasonToIdentCheckDetailListConverter : ValueConverter<OfflineReasonToIdentCheckDetailListConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            (value as OfflineReason)?.IdentCheckDetails;
    }

    [ValueConversion(typeof(bool?), typeof(SolidColorBrush))]
    [SuppressMessage("ReSharper", "HeapView.ObjectAllocation.Evident")]
    public sealed class IdentCheckDetailMatchToSolidColorBrushConverter : ValueConverter<IdentCheckDetailMatchToSolidColorBrushConverter>
    {
        /// <summary>
        /// Shown for a detail whose match is false.
        /// </summary>
        private static readonly Color RedColor = Color.FromRgb(245,0,61);

        /// <summary>
        /// Shown for a detail whose match is true.
        /// </summary>
        private static readonly Color GreenColor = Color.FromRgb(0,137,33);

        [SuppressMessage("ReSharper", "HeapView.PossibleBoxingAllocation")]
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is bool match
                ? new SolidColorBrush(match ? GreenColor : RedColor)
                : (object) new SolidColorBrush(SystemColors.ControlTextColor);
    }
}
