/*
 * Lays out a right-aligned bar of action buttons for an IUipActionAreaViewModel, with
 * application-specific actions in the first column and standard actions in the second. Both panels
 * are built from the view model's current item sets at construction. Each time the view model
 * reports a new set, the matching panel is removed and rebuilt from scratch. Buttons bind their
 * Command by name to commands on the view model, which they reach through the DataContext
 * inherited from this grid, and pass their action item as CommandParameter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Fdi.Dtm.Ui;
using Fdi.Ui.ViewModel;
using System.Windows;
using System.Windows.Markup;
using Fdi.Ui.View.Controls;

namespace Fdi.Ui.View.ContentViews
{
    class UipActionAreaView : System.Windows.Controls.Grid
    {
        public UipActionAreaView(IUipActionAreaViewModel viewModel)
        {
            // The culture's name becomes this grid's language, which child elements inherit for
            // culture-sensitive formatting.
            XmlLanguage xml = XmlLanguage.GetLanguage(viewModel.CurrentCulture.Name);
            SetValue(LanguageProperty,xml);

            // This must be assigned before AddActionsArea, because the standard panel reads its
            // button captions through it.
            _viewModel = viewModel;
            DataContext = viewModel;

            // One auto-height row and two auto-width columns: column 0 holds the
            // application-specific buttons and column 1 the standard ones.
            RowDefinitions.Add(new RowDefinition(){Height = GridLength.Auto});

            ColumnDefinitions.Add(new ColumnDefinition(){Width = GridLength.Auto});
            ColumnDefinitions.Add(new ColumnDefinition(){Width = GridLength.Auto});
            
            AddActionsArea(viewModel.StandardActions, viewModel.ApplicationSpecificActions);

            // Later changes to either item set arrive through these events and rebuild only the
            // affected panel.
            viewModel.StandardActionItemSetChanged += StandardActionItemsChanged;
            viewModel.AppSpecificActionItemSetChanged += ApplicationSpecificActionItemsChanged;

            HorizontalAlignment = HorizontalAlignment.Right;
        }

        /// <summary>
        /// On the initial build, a panel is created only for a set that exists and has at least one
        /// item. An empty or missing set leaves its column empty and its field null.
        /// </summary>
        private void AddActionsArea(IStandardActions standardActions, IApplicationSpecificActions customActions )
        {
            //standard actions.
            if (standardActions?.ActionItemSet != null
                && standardActions.ActionItemSet.Count > 0 )
            {
                _standardActionsStackPanel = CreateStandardActionView(standardActions.ActionItemSet);
                System.Windows.Controls.Grid.SetColumn(_standardActionsStackPanel,1);
                Children.Add( _standardActionsStackPanel);
            }

            //app specific actions.
            if (customActions?.ApplicationSpecificActionItemSet != null
                && customActions.ApplicationSpecificActionItemSet.Count > 0 )
            {
                _applicationSpecificActionsStackPanel = CreateApplicationSpecificActionView(customActions.ApplicationSpecificActionItemSet);
                // No column is set, so this panel lands in column 0.
                Children.Add( _applicationSpecificActionsStackPanel );
            }
        }

        /// <summary>
        /// Replaces the application-specific panel: the old one is removed, and a new one is built
        /// for any non-null set, including an empty one, unlike the initial build.
        /// </summary>
        private void ApplicationSpecificActionItemsChanged(FdiList<ApplicationSpecificActionItem> newActionItemSet)
        {
            
            if( _applicationSpecificActionsStackPanel != null )
            {
                Children.Remove( _applicationSpecificActionsStackPanel );
            }

            if( newActionItemSet != null )
            {
                _applicationSpecificActionsStackPanel = CreateApplicationSpecificActionView(newActionItemSet);
                Children.Add( _applicationSpecificActionsStackPanel);
            }
            
        }

        /// <summary>
        /// Same replace pattern for the standard actions, with the new panel placed in column 1.
        /// </summary>
        private void StandardActionItemsChanged( FdiList<StandardActionItem> newActionItemSet )
        {
            //remove the std action items view if it already exist
            if( _standardActionsStackPanel != null)
            {
                Children.Remove(_standardActionsStackPanel);
            }

            //add the new updated standard actons view
            if( newActionItemSet != null  )
            {
               _standardActionsStackPanel = CreateStandardActionView(newActionItemSet);
               System.Windows.Controls.Grid.SetColumn(_standardActionsStackPanel, 1);
               Children.Add( _standardActionsStackPanel );
            }
        }

        /// <summary>
        /// Builds one button per item, using the item's Label as content, Descriptor as tooltip,
        /// Enabled for its enabled state and ActionId as tag. These values are copied once, so each
        /// button reflects them only as of this build.
        /// </summary>
        private static StackPanel CreateApplicationSpecificActionView(IEnumerable<ApplicationSpecificActionItem> actionItems)
        {
            //"Custom" actions. Button with label element
            StackPanel applicationSpecificActionsStackPanel = new StackPanel()
                                                              {
                                                                  HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                                                                  Orientation = Orientation.Horizontal
                                                              };
            
            foreach (ApplicationSpecificActionItem applicationSpecificActionItem in actionItems)
            {
                Button button = new Button()
                                {
                                    Content = applicationSpecificActionItem.Label,
                                    ToolTip= applicationSpecificActionItem.Descriptor,
                                    IsEnabled = applicationSpecificActionItem.Enabled,
                                    Tag = applicationSpecificActionItem.ActionId,
                                    CommandParameter = applicationSpecificActionItem
                                };
                // The command is bound by name rather than assigned, so it resolves against the
                // DataContext the button inherits once the panel joins this grid.
                button.SetBinding(Button.CommandProperty,nameof(IUipActionAreaViewModel.AppSpecificActionClickCommand));
                
                button.MinHeight = 28;
                button.MinWidth = 90;
                button.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                button.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                button.Margin = new System.Windows.Thickness(4,2,4,2);

                applicationSpecificActionsStackPanel.Children.Add(button);
            }

            return applicationSpecificActionsStackPanel;
        }

        /// <summary>
        /// This method is not static because the button captions come from the view model.
        /// </summary>
        private  StackPanel CreateStandardActionView(IList<StandardActionItem> actionItems)
        {
            //std action. Ok / Cancel / Help, ..
            StackPanel standardActionsStackPanel = new StackPanel()
                                                   {
                                                     HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                                                     Orientation = Orientation.Horizontal
                                                   };

            // An extra leading button with the OK caption appears only when both an Ok and a
            // Cancel item exist, and it is enabled only if both are enabled. It uses the separate
            // StandardActionOkClickCommand and passes no parameter.
            if (actionItems.Count >= 2
                && actionItems.FirstOrDefault(x => x.ActionId == StandardActionId.Ok) != null
                && actionItems.FirstOrDefault(x=>x.ActionId == StandardActionId.Cancel) != null)
            {
                Button buttonOk = new Button()
                                  {
                                      Content = _viewModel.OkButtonContent,
                                      MinHeight = 26,
                                      MinWidth = 90,
                                      HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                      VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                      Margin = new System.Windows.Thickness(4,2,4,2),
                                      IsEnabled = actionItems.First(x=>x.ActionId == StandardActionId.Ok).Enabled
                                                  &&actionItems.First(x=>x.ActionId == StandardActionId.Cancel).Enabled
                                  };
                buttonOk.SetBinding(Button.CommandProperty, nameof(IUipActionAreaViewModel.StandardActionOkClickCommand));
                standardActionsStackPanel.Children.Add(buttonOk);
            }

            //now the cancel / help.
            if (actionItems.Count > 0)
            {
                // Then one button is added per item, in the given order: Ok items get the Apply
                // caption, Cancel items the Cancel caption, and any other id the Help caption.
                // Example: items Ok, Cancel, Help give buttons OK, Apply, Cancel, Help; a lone Ok
                // item gives only Apply.
                foreach (StandardActionItem standardActionItem in actionItems)
                {
                    Button newButton = new Button()
                    {
                       Content = standardActionItem.ActionId switch
                                {
                                    StandardActionId.Ok => _viewModel.ApplyButtonContent,
                                    StandardActionId.Cancel=> _viewModel.CancelButtonContent,
                                    _=> _viewModel.HelpButtonContent
                                },
                        IsEnabled = standardActionItem.Enabled,
                        Tag = standardActionItem.ActionId,
                        CommandParameter = standardActionItem
                    };
                    // All per-item buttons share StandardActionClickCommand and pass their own
                    // item as parameter, so the command tells them apart by that item.
                    newButton.SetBinding(Button.CommandProperty,nameof(IUipActionAreaViewModel.StandardActionClickCommand));
                    newButton.MinHeight = 26;
                    newButton.MinWidth = 90;
                    newButton.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                    newButton.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                    newButton.Margin = new System.Windows.Thickness(4,2,4,2);
                    
                    standardActionsStackPanel.Children.Add(newButton);
                }
            }

            return standardActionsStackPanel;
        }

        private readonly IUipActionAreaViewModel _viewModel;
        private System.Windows.Controls.StackPanel _standardActionsStackPanel;
        private System.Windows.Controls.StackPanel _applicationSpecificActionsStackPanel;
    }
}
