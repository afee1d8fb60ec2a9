/*
 * Registers this control as a Revit dockable pane holding the item data palette, and keeps the
 * pane's visibility, the selection monitor hooks and a saved on/off setting in step. The
 * constructor defers the first decision until a view is activated: a true setting hooks, and a
 * false one hides the pane. Hook always unhooks first, then listens for frame visibility changes,
 * so closing the pane from its own frame clears and saves the setting. Toggle and TurnOff change
 * the setting and the ribbon icon from a command.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MELRALOR.UI;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELVANOR
{
    public partial class ItemPropertiesPalette : UserControl, IDockablePaneProvider
    {
        public DockablePaneId DockablePaneID { get; private set; }
        public DockablePane DockablePane { get; set; }

        public ItemDataPalette ItemDataPalette = new();
        public SelectionMonitor SelectionMonitor = new();

        public ItemPropertiesPalette()
        {
            InitializeComponent();
            // Fixed GUID, so Revit can identify the pane by the same id across sessions.
            DockablePaneID = new DockablePaneId(Guid.Parse("EB9098B7-D444-4652-A30C-0B78036754A7"));
            VMREVIT.UICAPP.RegisterDockablePane(DockablePaneID, VMREVIT.ProductShortName, this);
            VMREVIT.UICAPP.ViewActivated += UICAPP_ViewActivated;
        }
        private void UICAPP_ViewActivated(object? sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
        {
            // The handler removes itself, so the show-or-hide decision runs only on the first view
            // activation.
            VMREVIT.UICAPP.ViewActivated -= UICAPP_ViewActivated;
            if (WELVANOR.Properties.Settings.Default.ItemPropertiesSetting)
            {
                Hook();
            }
            else
            {
                var panel = VMREVIT.UICAPP.GetDockablePane(DockablePaneID);
                if(panel != null)
                {
                    panel.Hide();
                }
            }
        }

        private void UICAPP_DockableFrameVisibilityChanged(object? sender, Autodesk.Revit.UI.Events.DockableFrameVisibilityChangedEventArgs e)
        {
            // Reacts only when this pane is hidden; showing it, or changes to other panes, leave
            // the setting as it is.
            if(e.PaneId == DockablePaneID && !e.DockableFrameShown)
            {
                Properties.Settings.Default.ItemPropertiesSetting = false;
                Properties.Settings.Default.Save();
                UnHook();
            }
        }

        public void InitDoc()
        {
            if (WELVANOR.Properties.Settings.Default.ItemPropertiesSetting)
            {
                Hook();
            }
        }

        private void Hook()
        {
            // Unhooking first keeps repeated Hook calls from adding the handlers twice; removing a
            // handler that was never added does nothing.
            UnHook();
            // The pane is fetched once and then reused.
            DockablePane ??= VMREVIT.UICAPP.GetDockablePane(VMREVIT.ItemPropertiesPalette.DockablePaneID);
            VMREVIT.UICAPP.DockableFrameVisibilityChanged += UICAPP_DockableFrameVisibilityChanged;
            SelectionMonitor.Hook();
            DockablePane.Show();
        }

        private void UnHook()
        {
            VMREVIT.UICAPP.DockableFrameVisibilityChanged -= UICAPP_DockableFrameVisibilityChanged;
            SelectionMonitor.UnHook();
            if (DockablePane != null)
            {
                DockablePane?.Hide();
            }
        }

        /// <summary>
        /// When the setting is on, a shown pane is switched off and a hidden one is shown again
        /// through Hook. The off icon is set after both branches, and if the pane lookup returns
        /// null only that icon change happens.
        /// </summary>
        public void Toggle()
        {
            if (WELVANOR.Properties.Settings.Default.ItemPropertiesSetting)
            {
                var palette = VMREVIT.UICAPP.GetDockablePane(DockablePaneID);
                if (palette != null)
                {
                    if (palette.IsShown())
                    {
                        Properties.Settings.Default.ItemPropertiesSetting = false;
                        Properties.Settings.Default.Save();
                        UnHook();
                        palette.Hide();
                    }
                    else
                    {
                        Hook();
                    }
                }
                VMRibbon.SetButtonIcon("PROPERTIES", "PROPERTIESOFF.PNG");
            }
            else
            {
                // When the setting is off, it is turned on, saved, the pane is hooked and shown,
                // and the on icon is set.
                Properties.Settings.Default.ItemPropertiesSetting = true;
                Properties.Settings.Default.Save();
                Hook();
                VMRibbon.SetButtonIcon("PROPERTIES", "PROPERTIESON.PNG");
            }
        }
        /// <summary>
        /// This turns the pane off whether it is shown or hidden, clearing the setting, while always
        /// setting the off icon.
        /// </summary>
        public void TurnOff()
        {
            var palette = VMREVIT.UICAPP.GetDockablePane(DockablePaneID);
            // If the pane lookup returns null, the setting is left unchanged, but the icon is
            // still set to off.
            if (palette != null)
            {
                if (palette.IsShown())
                {
                    Properties.Settings.Default.ItemPropertiesSetting = false;
                    Properties.Settings.Default.Save();
                    UnHook();
                    palette.Hide();
                }
                else
                {
                    Properties.Settings.Default.ItemPropertiesSetting = false;
                    Properties.Settings.Default.Save();
                    UnHook();
                }
            }
            VMRibbon.SetButtonIcon("PROPERTIES", "PROPERTIESOFF.PNG");
        }
        /// <summary>
        /// Called by Revit during registration; the pane opens tabbed behind the built-in
        /// Properties palette and is visible by default.
        /// </summary>
        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = this;
            DockablePaneState state = new()
            {
                DockPosition = DockPosition.Tabbed,
                TabBehind = Autodesk.Revit.UI.DockablePanes.BuiltInDockablePanes.PropertiesPalette
            };
            data.InitialState = state;
            data.VisibleByDefault = true;
            data.EditorInteraction.InteractionType = EditorInteractionType.KeepAlive;
            Grid.Children.Add(ItemDataPalette);
        }
        /// <summary>
        /// Update and Clear simply pass through to the hosted item data palette.
        /// </summary>
        public void Update()
        {
            ItemDataPalette.Update();
        }

        public void Clear()
        {
            ItemDataPalette.Clear();
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            
            // The palette is disabled while the document reports IsModifiable and enabled
            // otherwise; this is checked only when the mouse enters the control.
            if (VMREVIT.Document.IsModifiable)
            {
                ItemDataPalette.IsEnabled = false;
            }
            else
            {
                ItemDataPalette.IsEnabled = true;
            }
        }
    }
}
