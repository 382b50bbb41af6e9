/*
 * Supplies what a message box view binds to: title, message, an optional system icon and a list of
 * localized buttons. Every button shares one command that overwrites the stored result with that
 * button's own result. Result therefore holds the default until a button is pressed, and keeps it
 * if the box is closed some other way. Button labels come from the assembly's resource strings for
 * the given culture, and the button matching the default result is marked to take focus.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Fdi.Ui.Common;
using Fdi.Frame;
using Fdi.Ui.DefaultDeviceWindowFactory;

namespace Fdi.Ui.DefaultDeviceWindowFactory
{
    internal class MessageBoxViewModel
    {
        /// <summary>
        /// Shared by all instances; each lookup uses the culture passed to the constructor.
        /// </summary>
        private static readonly ResourceManager _resourceManager = new ResourceManager("Fdi.Ui.Resources.Resources", typeof(DeviceWindowFactory).Assembly);

        private ImageSource _icon;

        private List<MessageBoxButton> _buttons;

        private MessageBoxResult _result;

        public MessageBoxViewModel(string title, string message, MessageBoxImage icon, System.Windows.MessageBoxButton button, MessageBoxResult defaultResult, CultureInfo currentCulture)
        {
            this.Title = title;
            this.Message = message;
            // Must be set before InitializeButtons, which compares it with each button's result to
            // choose the focused one.
            this._result = defaultResult;

            InitializeIcon(icon);
            // The command's parameter is the pressed button's AssociatedResult, as MessageBoxView
            // passes it.
            InitializeButtons(button, currentCulture, new DelegateCommand(param => { this._result = (MessageBoxResult)param; }));
        }

        private void InitializeIcon(MessageBoxImage messageBoxImage)
        {
            // WPF gives Hand the same value as Error and Stop, Exclamation the same as Warning,
            // and Asterisk the same as Information, so each group maps here. None leaves _icon
            // null, and IconVisibility then collapses the icon.
            switch (messageBoxImage)
            {
                case MessageBoxImage.Hand:
                    this._icon = ToBitmapImageSource(SystemIcons.Error);
                    break;
                case MessageBoxImage.Question:
                    this._icon = ToBitmapImageSource(SystemIcons.Question);
                    break;
                case MessageBoxImage.Exclamation:
                    this._icon = ToBitmapImageSource(SystemIcons.Warning);
                    break;
                case MessageBoxImage.Asterisk:
                    this._icon = ToBitmapImageSource(SystemIcons.Information);
                    break;
            }
        }

        private void InitializeButtons(System.Windows.MessageBoxButton buttons, CultureInfo cultureInfo, System.Windows.Input.ICommand buttonCommand)
        {
            this._buttons = new List<MessageBoxViewModel.MessageBoxButton>();
            switch (buttons)
            {
                // A lone OK button is always focused, whatever the default result.
                case System.Windows.MessageBoxButton.OK:
                    this._buttons.Add(new MessageBoxButton(_resourceManager.GetString("RES_OK", cultureInfo), buttonCommand, MessageBoxResult.OK, true));
                    break;
                case System.Windows.MessageBoxButton.OKCancel:
                    // In multi-button sets, only the button whose result equals the default gets
                    // focus. With YesNo and a default of Cancel, neither button is focused.
                    this._buttons.Add(new MessageBoxButton(_resourceManager.GetString("RES_OK", cultureInfo), buttonCommand, MessageBoxResult.OK, this._result == MessageBoxResult.OK));
                    this._buttons.Add(new MessageBoxButton(_resourceManager.GetString("RES_CANCEL", cultureInfo), buttonCommand, MessageBoxResult.Cancel, this._result == MessageBoxResult.Cancel));
                    break;
                case System.Windows.MessageBoxButton.YesNo:
                    this._buttons.Add(new MessageBoxButton(_resourceManager.GetString("RES_YES", cultureInfo), buttonCommand, MessageBoxResult.Yes, this._result == MessageBoxResult.Yes));
                    this._buttons.Add(new MessageBoxButton(_resourceManager.GetString("RES_NO", cultureInfo), buttonCommand, MessageBoxResult.No, this._result == MessageBoxResult.No));
                    break;
                case System.Windows.MessageBoxButton.YesNoCancel:
                    this._buttons.Add(new MessageBoxButton(_resourceManager.GetString("RES_YES", cultureInfo), buttonCommand, MessageBoxResult.Yes, this._result == MessageBoxResult.Yes));
                    this._buttons.Add(new MessageBoxButton(_resourceManager.GetString("RES_NO", cultureInfo), buttonCommand, MessageBoxResult.No, this._result == MessageBoxResult.No));
                    this._buttons.Add(new MessageBoxButton(_resourceManager.GetString("RES_CANCEL", cultureInfo), buttonCommand, MessageBoxResult.Cancel, this._result == MessageBoxResult.Cancel));
                    break;
            }
        }

        private ImageSource ToBitmapImageSource(Icon icon)
        {
            IntPtr handle = IntPtr.Zero;
            try
            {
                // GetHbitmap creates a GDI bitmap that must be released by the caller, so the
                // finally block deletes it once the BitmapSource has been created from it.
                handle = icon.ToBitmap().GetHbitmap();
                return Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            catch (Exception)
            {
                // Any conversion failure yields a null icon, which IconVisibility then hides.
                return null;
            }
            finally
            {
                if (handle != IntPtr.Zero)
                {
                    DeleteObject(handle);
                }
            }
        }

        [System.Runtime.InteropServices.DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr handle);

        public string Title { get; }

        public string Message { get; }

        public ImageSource Icon => this._icon;

        public Visibility IconVisibility => this.Icon != null ? Visibility.Visible : Visibility.Collapsed;

        public IEnumerable<MessageBoxButton> Buttons => this._buttons;

        public MessageBoxResult Result => this._result;

        /// <summary>
        /// One entry per shown button: its label, the shared command, the result it records and
        /// whether it starts focused.
        /// </summary>
        public class MessageBoxButton
        {
            public MessageBoxButton(string label, System.Windows.Input.ICommand command, System.Windows.MessageBoxResult associtatedResult, bool isFocused)
            {
                this.Label = label;
                this.Command = command;
                this.AssociatedResult = associtatedResult;
                this.IsFocused = isFocused;
            }

            public string Label { get; }

            public System.Windows.Input.ICommand Command { get; }

            public System.Windows.MessageBoxResult AssociatedResult { get; }

            public bool IsFocused { get; }
        }
    }
}
