/*
 * Exports chosen fabrication parts to a MAJ job file, with an optional status filter, an option to
 * add holes for taps, and an optional new status for the exported parts. The constructor builds
 * the host window, fills both status combo boxes, binds them and the holes checkbox to the static
 * properties, then opens the dialog. The OK handler collects the matching parts, asks for a save
 * path, writes the job, updates statuses in one transaction if asked, then reports the count and
 * selects the exported parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using MELRALOR.UI;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using Binding = System.Windows.Data.Binding;
using ComboBox = System.Windows.Controls.ComboBox;

namespace WELVANOR
{
    public partial class ExportMajWindow : UserControl
    {
        /// <summary>
        /// These are static, so the last filter and options carry over to the next opening. Both
        /// default items use ID -1, the same ID as the sentinel items that SetUpUI puts at the top
        /// of each list.
        /// </summary>
        public static StatusBoxItem ExportStatus { get; set; } = new StatusBoxItem(-1, "ALL");
        public static StatusBoxItem ExportedStatus { get; set; } = new StatusBoxItem(-1, "DO NOT SET");
        public static bool AddHoles { get; set; } = false;

        private MELRALOR.UI.Window Window;
        private List<FabricationPart> Parts;
        public ExportMajWindow(List<FabricationPart> NewParts)
        {
            InitializeComponent();

            Window = new MELRALOR.UI.Window(VMREVIT.ProductName, "EXPORT MAJ", this, true, true);
            Parts = NewParts;

            // Setup runs before ShowDialog so the lists and bindings are in place when the window
            // appears.
            SetUpUI();
            Window.ShowDialog();
        }

        private void SetUpUI()
        {
            List<StatusBoxItem> StatusItems = GetStatusBoxItems();
            // OkBtn_Click recognises the sentinels by their names, "ALL" and "DO NOT SET", not by
            // their ID.
            StatusItems.Insert(0, new StatusBoxItem(-1, "ALL"));
            ExportStatusBox.ItemsSource = StatusItems;
            Binding StatusBinding = new Binding(nameof(ExportStatus)) { Source = this };
            ExportStatusBox.SetBinding(ComboBox.SelectedItemProperty, StatusBinding);

            List<StatusBoxItem> ExportedStatusItems = GetStatusBoxItems();
            ExportedStatusItems.Insert(0, new StatusBoxItem(-1, "DO NOT SET"));
            ExportedStatusBox.ItemsSource = ExportedStatusItems;
            Binding ExportedBinding = new Binding(nameof(ExportedStatus)) { Source = this };
            ExportedStatusBox.SetBinding(ComboBox.SelectedItemProperty, ExportedBinding);

            Binding HolesBinding = new Binding(nameof(AddHoles)) { Source = this };
            AddHolesForTapsBox.SetBinding(CheckBox.IsCheckedProperty, HolesBinding);
        }

        /// <summary>
        /// Builds a fresh list on each call, so the sentinel inserted into one box's list does not
        /// appear in the other.
        /// </summary>
        private List<StatusBoxItem> GetStatusBoxItems()
        {
            List<StatusBoxItem> NewItems = new List<StatusBoxItem>();
            List<WELVANORStatus> Statuses = WELVANORStatus.GetStatuses();
            foreach (WELVANORStatus Status in Statuses)
            {
                NewItems.Add(new StatusBoxItem(Status.ID, Status.GetName()));
            }
            return NewItems;
        }

        /// <summary>
        /// Returns an empty string when the dialog is cancelled, and the OK handler treats that as
        /// an abort.
        /// </summary>
        public static string GetExportFilePath()
        {
            System.Windows.Forms.SaveFileDialog SaveDialog = new System.Windows.Forms.SaveFileDialog();
            SaveDialog.DefaultExt = "maj";
            SaveDialog.Filter = "MAJ FILES | *.maj";
            System.Windows.Forms.DialogResult Result = SaveDialog.ShowDialog();
            if(Result == System.Windows.Forms.DialogResult.OK)
            { return SaveDialog.FileName; }
            return "";
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Everything below runs with the window already closed, so cancelling the save dialog
            // ends the export without reopening it.
            Window.Close();

            // Ids feeds the save call, the count message and the final selection, while
            // ExportedParts keeps the parts for the status update. The set drops repeated ids, so
            // the count is of distinct parts.
            HashSet<ElementId> Ids = new HashSet<ElementId>();
            List<FabricationPart> ExportedParts = new List<FabricationPart>();

            StatusBoxItem MySelectedItem = ExportStatusBox.SelectedItem as StatusBoxItem;
            if (MySelectedItem.Name == "ALL")
            {
                foreach (FabricationPart Part in Parts)
                {
                    Ids.Add(Part.Id);
                    ExportedParts.Add(Part);
                }
            }
            else
            {
                foreach (FabricationPart Part in Parts)
                {
                    // Example: with status ID 3 selected, only parts whose PartStatus is 3 are
                    // collected, and a part at status 2 is skipped.
                    if (Part.PartStatus == MySelectedItem.ID)
                    {
                        Ids.Add(Part.Id);
                        ExportedParts.Add(Part);
                    }
                }
            }
            
            string FilePath = GetExportFilePath();
            // With no path chosen, nothing is written and no status changes.
            if(FilePath == "")
            { return; }

            FabricationSaveJobOptions Options = new FabricationSaveJobOptions();
            Options.AddHolesForTaps = AddHoles;
            FabricationPart.SaveAsFabricationJob(VMREVIT.Document, Ids, FilePath, Options);

            StatusBoxItem MySelectedStatusItem = ExportedStatusBox.SelectedItem as StatusBoxItem;
            // With the sentinel selected, statuses are left alone. Otherwise every exported part
            // gets the chosen ID inside one transaction, and only after the job file is saved.
            if (MySelectedStatusItem.Name != "DO NOT SET")
            {
                using (VMTransaction VMTransaction = new VMTransaction("MAJ EXPORT STATUS CHANGES", false))
                {
                    foreach (FabricationPart Part in ExportedParts)
                    {
                        Part.PartStatus = MySelectedStatusItem.ID;
                        VMParameters.UpdateVmFabStatus(Part);
                    }
                    VMTransaction.Commit();
                }
            }
            
            MELRALOR.UI.MessageBox ExportMessage = new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName,
                Ids.Count.ToString() + " ITEMS EXPORTED TO MAJ SUCCESSFULLY", true);
            SelectionManager.SetSelection(Ids.ToList());
        }

        public class StatusBoxItem : IEquatable<StatusBoxItem>
        {
            public int ID { get; set; }
            public string Name { get; set; }

            public StatusBoxItem(int NewID, string NewName)
            {
                ID = NewID;
                Name = NewName;
            }

            public override string ToString()
            {
                return Name;
            }

            /// <summary>
            /// Equality and hash use only ID, so the two sentinels, both -1, compare equal. A bound
            /// item also matches a list entry that is a different instance with the same ID.
            /// </summary>
            public bool Equals(StatusBoxItem? OtherObject)
            {
                if (OtherObject == null) { return false; }
                return this.ID == OtherObject.ID;
            }

            public override bool Equals(object? OtherObject)
            {
                return Equals(OtherObject as StatusBoxItem);
            }

            public override int GetHashCode()
            {
                return ID.GetHashCode();
            }
        }
    }
}
