/*
 * Starts the application by running a bootstrapper under exception handling, and sets app-wide UI
 * defaults. Class-level GotFocus handlers give keyboard focus to every TextBox and Button that
 * gets focus, and text boxes also select their text. Startup failures and unhandled exceptions are
 * logged through the bootstrapper's logger and shown by its diagnostic display, so every error
 * path depends on the static bootstrapper field.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using ZenbeFen.DtmManager.Environment;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;

namespace ZenbeFen.DtmManager.Application {
    /// <summary>
    ///     Interaction logic for App.xaml
    /// </summary>
    public partial class App : BaseSingleInstanceApp{
        /// <summary>
        /// Static so the static ShowExceptionDetails can reach it; assigned in RunInReleaseMode
        /// before Run, and both the logger and the diagnostic display read it.
        /// </summary>
        static ZenbeFen.DtmManager.Environment.Modularity.BaseBootstrapper _Bootstrapper;

        #region Properties
        private ILoggerFacade LoggerFacade { get { return _Bootstrapper.LoggerFacade; } }
        #endregion

        protected override void OnStartup(StartupEventArgs e) {
            base.OnStartup(e);

           // way to catch 'GotFocus' and 'GotKeyboardFocus' events globally
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.GotFocusEvent, new RoutedEventHandler(TextBox_GotFocus));
            EventManager.RegisterClassHandler(typeof(Button), UIElement.GotFocusEvent, new RoutedEventHandler(Button_GotFocus));

            RunInReleaseMode();
        }

        private void RunInDebugMode() {
            AppDomain.CurrentDomain.UnhandledException += HandleUnhandledExceptionInDebugMode;
           
            _Bootstrapper = new Bootstrapper();
            _Bootstrapper.Run();
        }

        private void RunInReleaseMode() {
            // Subscribed before the bootstrapper runs, so unhandled exceptions raised during and
            // after startup are also reported.
            AppDomain.CurrentDomain.UnhandledException += HandleUnhandledExceptionInReleaseMode;
            try {
                _Bootstrapper = new Bootstrapper();
                _Bootstrapper.Run();
            }
            catch (Exception ex) {
                LogException(LocalizationHelper.L("Exception occurred. Crash prevented."), ex);
                ShowExceptionDetails(ex);
            }
        }

        private void HandleUnhandledExceptionInDebugMode(object sender, UnhandledExceptionEventArgs e) {
            var ex = e.ExceptionObject as Exception;
            if (ex == null) return;

          LogException(LocalizationHelper.L("Unhandled exception occurred. Crash prevented."), ex);
        }

        private void HandleUnhandledExceptionInReleaseMode(object sender, UnhandledExceptionEventArgs e) {
            var ex = e.ExceptionObject as Exception;
            if (ex == null) return;

            LogException(LocalizationHelper.L("Unhandled exception occurred. Crash prevented."), ex);
            ShowExceptionDetails(ex);
        }

        private void LogException(string message, Exception exception) {
            // If the logger facade is null, nothing is logged.
            LoggerFacade?.Error(message + " " + exception.Message, exception);
        }

        static void ShowExceptionDetails(Exception ex) {
            _Bootstrapper.ShowDiagnostic(ex);
        }

        void Button_GotFocus(object sender, RoutedEventArgs e) {
            SetFocusKeyboardToElement(sender);
        }

        void TextBox_GotFocus(object sender, RoutedEventArgs e) {
            SetFocusKeyboardToElement(sender);
            var box = sender as TextBox;
            // Selecting all text lets typing replace the whole content; a sender that is not a
            // TextBox is skipped.
            box?.SelectAll();
        }

        void SetFocusKeyboardToElement(object sender) {
            // Queued at Render priority, so keyboard focus is set after the current focus event
            // finishes instead of inside it.
            Dispatcher.BeginInvoke((Action)(() => Keyboard.Focus(sender as IInputElement)), DispatcherPriority.Render);
        }

        private void Application_Startup(object sender, StartupEventArgs e) {
            // Without this, WPF elements format bound values with en-US; this makes them use the
            // current culture's language tag.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag))
            );

            // Lets tooltips appear on disabled controls.
            ToolTipService.ShowOnDisabledProperty.OverrideMetadata(
            typeof(Control), new FrameworkPropertyMetadata(true));
        }
    }
}
