/*
 * Provides the edit-mode base for function screens: it creates one edit context per instance, ties
 * that context's change events to the enabled state of the Apply, Revert and Close actions, and
 * tears the context down when the function closes. Actions invoked through the router start
 * asynchronous commit, revert or close calls on the edit context, and each callback completes its
 * manual DTM operation in a finally block whatever the outcome. EditContextButtonsEnabled is the
 * shared flag that UpdateActions combines with the GUI lock state and the online protector. Dialog
 * windows get no actions and handle builtin requests instead.
 */
namespace ZenbeFen.FdiDtm.UserInterface.ViewModel
{
    using System;
    using Core;
    using Core.Extensions;
    using ZenbeFen.Infrastructure.LightInject;
    using Extensions;
    using FdiLayer;
	using FunctionManagement;
	using FunctionManagement.Messages;
    using Infrastructure;
    using Fdt;
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
    using Fdt.Dtm.Functions;
    using Fdt.Dtm.Ui;
    using Fdi.Ui;
    using Functions;
    using Ui;

	/// <summary>
	/// Edit-mode base for function screens: owns one edit session per instance and exposes Apply,
	/// Revert and Close through the action router, except in dialog windows.
	/// </summary>
	public abstract class GuiFunctionEditContextViewModel : GuiFunctionViewModel
	{
		/// <summary>
		/// Derived-class hook started as its own manual operation before the edit context is
		/// closed; OnEditContextClosed is the matching hook after it.
		/// </summary>
		protected abstract void OnEditContextClosing(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken);
		protected abstract void OnEditContextClosed(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken);

		#region Constructors
		protected GuiFunctionEditContextViewModel()
		{
			EditContext = null;
			// Apply and Revert start disabled and become enabled only once the edit context
			// reports changes.
			EditContextButtonsEnabled = false;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the edit context.
		/// </summary>
		internal EditContext EditContext { get; private set; }

		protected internal bool EditContextButtonsEnabled { get; private set; }
		#endregion

		public sealed override UiOperationMode OperationMode { get { return UiOperationMode.Edit; } }

		protected sealed override void InitializeEditContext()
		{
			try
			{
				if (!IsClosing)
				{
					// The factory is resolved by the name Factory and builds the edit context from
					// the function instance and the device window's parent edit context.
					var factory = IoC.GetInstance<Func<DtmFunctionInstanceInfo, EditContext, EditContext>>("Factory");
					EditContext = factory(Instance, DeviceWindow.ParentEditContext);
					EditContext.Changed += OnEditContextChanged;

					IoC.RegisterInstance<IEditContext>(EditContext);

					RegisterDtmEventMessageHandler<FdiDeviceModelDataChangeCallbackEventMessage>(EditContext.OnDataChangedCallbackEventMessage);

					// Dialog windows get no Apply, Revert or Close actions. Only
					// they handle builtin requests from the device model.
					if (DeviceWindow.WindowType == UiEngineWindowType.Dialog)
					{
						RegisterDtmEventMessageHandler<FdiDeviceModelBuiltinRequestEventMessage>(EditContext.OnBuiltinRequestEventMessage);
					}
					else
					{
						FunctionActionRouter.RegisterAction(StandardActionId.Close, CloseEditContext);
						FunctionActionRouter.RegisterAction(CustomActionId.Apply, ApplyEditContext);
						FunctionActionRouter.RegisterAction(CustomActionId.Revert, RevertEditContext);

						UpdateActions();
					}
				}

				// Runs even when the view is already closing, so the device window gets its host
				// either way; on failure the exception is handed over instead.
				DeviceWindow.SetHostWindow(this as IDeviceWindowBase);
			}
			catch (Exception ex)
			{
				Logger.LogError(this, ex, "Failed to initialize EditContext. Function {0} will be closed.", FunctionId);

				DeviceWindow.SetHostWindow(ex);

				// After any failure above, the function is not kept open: it is marked closing and
				// a close request is sent.
				SetClosingAndSendCloseRequest();
			}
		}

		protected internal override void UpdateDtmStateInformation(IDtmStateInformation dtmStateInformation, bool initializing = false)
		{
			base.UpdateDtmStateInformation(dtmStateInformation, initializing);

			// The enabled state of every action depends on the GUI lock values, so the actions are
			// rebuilt after each state update.
			UpdateActions();
		}

		protected sealed override void OnDtmFunctionClose(ManualDtmOperation context, IProgressConnector progress)
		{
			// The three steps are started in this order under the same synchronization key, giving
			// derived classes a hook before and after the edit context itself is closed.
			StartManual("EditContextClosing", ExG.Ui.SyncCloseEditContext, OnEditContextClosing);
			StartManual("EditContextClose", ExG.Ui.SyncCloseEditContext, OnEditContextClose);
			StartManual("EditContextClosed", ExG.Ui.SyncCloseEditContext, OnEditContextClosed);

			context.SetCompletedWithStateWorkaround();
		}

        /// <summary>
        /// Sealed so derived view models cannot change how actions are dispatched; it only defers
        /// to the base implementation.
        /// </summary>
        protected sealed override void OnDtmStandardActionInvoked(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken, StandardActionId actionId)
        {
            base.OnDtmStandardActionInvoked(context, cancellationToken, actionId);
        }

        protected sealed override void OnDtmCustomActionInvoked(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken, int actionId)
		{
            base.OnDtmCustomActionInvoked(context, cancellationToken, actionId);
        }

		private void UpdateActions()
		{
			if (DeviceWindow.WindowType == UiEngineWindowType.Dialog)
			{
				return;
			}
            // Close is enabled only when the GUI is not locked and the current lock level equals
            // the instance's own lock level.
            bool standardActionsEnabled = !DtmStateInformation.IsGuiLocked && DtmStateInformation.GuiLockLevel == Instance.GuiLockLevel;
            // Apply and Revert also need pending changes and a hidden online protector. Example:
            // with changes present, an unlocked GUI at the instance's level and the protector
            // visible, Close stays enabled while Apply and Revert are disabled.
            var customizedActionsEnabled = EditContextButtonsEnabled && standardActionsEnabled && !IsOnlineProtectorVisible;
            var customActions = new FdtList<ApplicationSpecificActionItem>();
            customActions.Add(new ApplicationSpecificActionItem(customizedActionsEnabled, (int)CustomActionId.Apply,
                "Apply".Loc(Alize),
                "Applies all parameter modifications by writing them to device".Loc(Alize)));
            customActions.Add(new ApplicationSpecificActionItem(customizedActionsEnabled, (int) CustomActionId.Revert,
                    "Revert".Loc(Alize),
                    "Reverts all parameter modifications to their device value".Loc(Alize)));

            this.SetCustomActionsAndIgnoreFdtInvalidStateExceptionOnClosing(customActions);

            this.SetStandardActionsAndIgnoreFdtInvalidStateExceptionOnClosing(new FdtList<StandardActionItem>(new StandardActionItem(standardActionsEnabled, StandardActionId.Close)));
        }

		private void EnableEditContextActions()
		{
			EditContextButtonsEnabled = true;

			UpdateActions();
		}

		private void DisableEditContextActions()
		{
			EditContextButtonsEnabled = false;

			UpdateActions();
		}

		private void OnEditContextChanged(object sender, EventArgs eventArgs)
		{
			// Follows HasChanges instead of just setting true, so a change that leaves the context
			// without pending changes disables Apply and Revert again.
			EditContextButtonsEnabled = EditContext.HasChanges;

			UpdateActions();
		}

		private void ApplyEditContext(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
		{
			// Disabled before the commit starts so Apply or Revert cannot be triggered again while
			// it is pending; after a successful commit they stay disabled until the next Changed
			// event.
			DisableEditContextActions();

			EditContext.BeginCommit(handle =>
			{
				try
				{
					EditContext.EndCommit(handle);
				}
				catch (CommitFailedException ex)
				{
					Logger.LogWarning(this, ex, "Failed to apply EditContext. " + ex.DetailedMessage);
					GuiComponent.FrameUi.ShowMessageBox(ex.DetailedMessage, DtmSystemGuiLabel + " " + Instance.Function.Label, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

					// Only a failed commit re-enables the buttons, so the user can retry the apply
					// or revert instead.
					EnableEditContextActions();
				}
				catch (Exception ex)
				{
                    Logger.LogError(this, ex, "Sorry but it was not possible to commit some parameters due to an unexpected error.");
                    GuiComponent.FrameUi.ShowMessageBox("Sorry but it was not possible to commit some parameters due to an unexpected error.".Loc(Alize),
                        DtmSystemGuiLabel + " " + Instance.Function.Label, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

					EnableEditContextActions();
				}
				finally
				{
					// Runs on every path, so the action's manual operation is completed even after
					// an error.
					context.SetCompletedWithStateWorkaround();
				}
			}, null);
		}

		private void RevertEditContext(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
		{
			DisableEditContextActions();

			EditContext.BeginRevert(handle =>
			{
				try
				{
					EditContext.EndRevert(handle);
				}
				catch (RevertFailedException ex)
				{
					Logger.LogWarning(this, ex, "Failed to revert EditContext. " + ex.DetailedMessage);
					// Unlike Apply, the box shows the exception's Message with a warning icon, and
					// the label lookup tolerates a null instance or function.
					GuiComponent.FrameUi.ShowMessageBox(ex.Message, DtmSystemGuiLabel + " " + Instance?.Function?.Label, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);

					EnableEditContextActions();
				}
				catch (Exception ex)
				{
					Logger.LogError(this, ex, "Sorry but some parameters was reverted due to an unexpected error.");
                    GuiComponent.FrameUi.ShowMessageBox("Sorry but some parameters was reverted due to an unexpected error.".Loc(Alize),
                        DtmSystemGuiLabel + " " + Instance?.Function?.Label, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

					EnableEditContextActions();
				}
				finally
				{
					context.SetCompletedWithStateWorkaround();
				}
			}, null);
		}

		private void CloseEditContext(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
		{
			// Unsubscribed first so no later Changed event can re-enable the buttons after they
			// are disabled below.
			EditContext.Changed -= OnEditContextChanged;

			SetClosingAndSendCloseRequest();

			DisableEditContextActions();

			context.SetCompletedWithStateWorkaround();
		}

		private void OnEditContextClose(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
		{
			// EditContext is still null when initialization was skipped because the view was
			// closing, or failed before the context was assigned.
			if (EditContext == null)
			{
				context.SetCompletedWithStateWorkaround();
				return;
			}

			EditContext.BeginClose(handle =>
			{
				try
				{
					EditContext.EndClose(handle);
				}
				catch (Exception ex)
				{
					// The error is logged and shown but not rethrown; the finally block still
					// completes the operation.
					Logger.LogError(this, ex, "Failed to close edit context.");
					GuiComponent.FrameUi.ShowMessageBox(
						"Sorry but an unexpected error occurred. The iDTM may no more work correctly. Please close the iDTM instance and load it again.".Loc(Alize),
						DtmSystemGuiLabel + " " + Instance.Function.Label, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
				}
				finally
				{
					context.SetCompletedWithStateWorkaround();
				}
			}, null);
		}
	}
}
