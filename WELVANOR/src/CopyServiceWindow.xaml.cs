/*
 * Lets the user copy spec sets from one service to other services in a modal dialog. The
 * constructor fills a panel with one expandable list per service group, leaving out the source
 * service, attaches event handlers and then blocks in ShowDialog until the window closes; with one
 * service or none it shows nothing. Two master checkboxes mirror the service lists and the spec
 * checkboxes. Every handler detaches all handlers while it changes controls, so its updates don't
 * set off the other handlers. On OK, each chosen spec category on every selected service is
 * replaced with copies taken from the source.
 */
using Autodesk.Revit.UI.Events;
using MELRALOR.UI;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WELVANOR;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;

namespace WELVANOR;

/// <summary>
/// Interaction logic for CopyServiceWindow.xaml
/// </summary>
public partial class CopyServiceWindow : UserControl
{
    #region Private Fields

    /// <summary>
    /// Set only when the dialog is shown; OkBtn_Click closes it, which ends the ShowDialog call in
    /// the constructor.
    /// </summary>
    private MELRALOR.UI.Window Window;
    private readonly WELVANORDatabase VDCDatabase;
    /// <summary>
    /// Source of every copy; its ID is also used to keep it out of the target lists.
    /// </summary>
    private VMRDBService CurrentService;

    #endregion Private Fields

    #region Public Constructors

    public CopyServiceWindow(WELVANORDatabase NewVdcDatabase, VMRDBService NewSelectedService)
    {
        InitializeComponent();

        VDCDatabase = NewVdcDatabase;
        // With one service or none there is nothing to copy to, so no window is built and the
        // constructor returns at once.
        if (VDCDatabase.Services.Count > 1) {
            CurrentService = NewSelectedService;
            PopulateServiceBox();
            Window = new MELRALOR.UI.Window(VMREVIT.ProductName, "COPY " + CurrentService.Name + " SPECS", this, true, true);
            // Handlers must be attached before ShowDialog, which blocks until the window closes,
            // and after PopulateServiceBox, because the service lists they attach to only exist
            // once it has run.
            Subscribe();
            Window.ShowDialog();
        }
    }

    #endregion Public Constructors

    #region Private Methods

    /// <summary>
    /// Builds one ExpandingList per service group, ordering groups by group key and the services
    /// within a group by name. The database's ShowAllServices flag decides whether all services or
    /// only loaded ones are listed. For example, if group A holds only the source and group B holds
    /// two services, only B's list is added, because a list left empty after the source is removed
    /// is not put on the panel.
    /// </summary>
    private void PopulateServiceBox()
    {
        IOrderedEnumerable<IGrouping<string, VMRDBService>> srvGroups = null;

        if (VDCDatabase.ShowAllServices) srvGroups = VDCDatabase.GetServices().GroupBy(x => x.Group).ToList().OrderBy(x => x.Key);
        else srvGroups = VDCDatabase.GetLoadedServices().GroupBy(x => x.Group).ToList().OrderBy(x => x.Key);

        foreach (var srvGroup in srvGroups) {
            var serviceList = new List<VMRDBService>();
            var currentList = srvGroup.ToList();
            foreach (var service in currentList) {
                serviceList.Add(service);
            }
            serviceList = serviceList.OrderBy(x => x.Name).ToList();

            var expandingList = new ExpandingList(srvGroup.Key);
            foreach (var service in serviceList) {
                // Matched by ID rather than by reference.
                if (service.ID != CurrentService.ID)
                    expandingList.Items.Add(service);
            }
            expandingList.Margin = new Thickness(0, 0, 0, 4);
            if (expandingList.Items.Count > 0)
                ServicesPanel.Children.Add(expandingList);
        }
    }

    /// <summary>
    /// Master checkbox for services: checking it selects every item in every group list, and
    /// unchecking it clears every selection.
    /// </summary>
    private void ServicesCheckBox_Changed(object sender, RoutedEventArgs e)
    {
        // Without detaching first, SelectAll on the first list would raise
        // ServiceList_SelectionChanged while later lists are still unselected. That would uncheck
        // this box and clear everything again.
        UnSubscribe();
        var srvBoxes = GetServiceLists();
        if (ServicesCheckBox.IsChecked.GetValueOrDefault()) {
            foreach (var srvBox in srvBoxes)
                srvBox.ListBox.SelectAll();
        }
        else {
            foreach (var srvBox in srvBoxes)
                srvBox.ListBox.SelectedItems.Clear();
        }
        Subscribe();
    }

    /// <summary>
    /// Keeps the services master checkbox in step with the lists. It becomes checked only when
    /// every list has all of its items selected, so one unselected item anywhere unchecks it.
    /// Detaching first stops the IsChecked change from firing ServicesCheckBox_Changed, which would
    /// select or clear all lists.
    /// </summary>
    private void ServiceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        UnSubscribe();
        var srvBoxes = GetServiceLists();
        var checker = true;
        foreach (var srvBox in srvBoxes) {
            if (srvBox.ListBox.SelectedItems.Count != srvBox.Items.Count) {
                checker = false;
                break;
            }
        }
        if (checker == true)
            ServicesCheckBox.IsChecked = true;
        else
            ServicesCheckBox.IsChecked = false;
        Subscribe();
    }

    /// <summary>
    /// Master checkbox for specs: it sets every CheckBox directly inside SpecPanel to its own
    /// state. Handlers are detached, so no single change runs SpecBox_Changed.
    /// </summary>
    private void SpecsCheckBox_Changed(object sender, RoutedEventArgs e)
    {
        UnSubscribe();
        var specBoxes = GetSpecBoxes();
        if (SpecsCheckBox.IsChecked.GetValueOrDefault()) {
            foreach (var specBox in specBoxes)
                specBox.IsChecked = true;
        }
        else {
            foreach (var specBox in specBoxes)
                specBox.IsChecked = false;
        }
        Subscribe();
    }

    /// <summary>
    /// Checks the specs master box only when no spec box is unchecked. A box whose IsChecked is
    /// null does not count as unchecked here, since only false breaks the loop.
    /// </summary>
    private void SpecBox_Changed(object sender, RoutedEventArgs e)
    {
        UnSubscribe();
        var specBoxes = GetSpecBoxes();
        var checker = true;
        foreach (var specBox in specBoxes) {
            if (specBox.IsChecked == false) {
                checker = false;
                break;
            }
        }
        if (checker == true)
            SpecsCheckBox.IsChecked = true;
        else
            SpecsCheckBox.IsChecked = false;
        Subscribe();
    }

    /// <summary>
    /// Attaches handlers to the current service lists, the spec boxes and both master boxes. After
    /// the first call from the constructor, each call must follow an UnSubscribe, or handlers would
    /// pile up and run more than once per event. That is why every handler calls UnSubscribe first
    /// and Subscribe last.
    /// </summary>
    private void Subscribe()
    {
        var srvBoxes = GetServiceLists();
        foreach (var srvControl in srvBoxes) {
            srvControl.ListBox.SelectionChanged += ServiceList_SelectionChanged;
        }
        var specBoxes = GetSpecBoxes();
        foreach (var specBox in specBoxes) {
            specBox.Checked += SpecBox_Changed;
            specBox.Unchecked += SpecBox_Changed;
        }

        ServicesCheckBox.Checked += ServicesCheckBox_Changed;
        ServicesCheckBox.Unchecked += ServicesCheckBox_Changed;
        SpecsCheckBox.Checked += SpecsCheckBox_Changed;
        SpecsCheckBox.Unchecked += SpecsCheckBox_Changed;
    }

    /// <summary>
    /// Detaches the same set of handlers. Removing a handler that is not attached does nothing, so
    /// a second call has no further effect.
    /// </summary>
    private void UnSubscribe()
    {
        var srvBoxes = GetServiceLists();
        foreach (var srvBox in srvBoxes) {
            srvBox.ListBox.SelectionChanged -= ServiceList_SelectionChanged;
        }
        var specBoxes = GetSpecBoxes();
        foreach (var specBox in specBoxes) {
            specBox.Checked -= SpecBox_Changed;
            specBox.Unchecked -= SpecBox_Changed;
        }

        ServicesCheckBox.Checked -= ServicesCheckBox_Changed;
        ServicesCheckBox.Unchecked -= ServicesCheckBox_Changed;
        SpecsCheckBox.Checked -= SpecsCheckBox_Changed;
        SpecsCheckBox.Unchecked -= SpecsCheckBox_Changed;
    }

    /// <summary>
    /// Reads ServicesPanel afresh on each call and keeps only the ExpandingList children, in panel
    /// order, which is group-key order.
    /// </summary>
    private List<ExpandingList> GetServiceLists()
    {
        var srvBoxes = new List<ExpandingList>();
        foreach (var item in ServicesPanel.Children) {
            if (item is ExpandingList) {
                srvBoxes.Add(item as ExpandingList);
            }
        }
        return srvBoxes;
    }

    /// <summary>
    /// Flattens the selections across all group lists; targets are later processed in this order.
    /// </summary>
    private List<VMRDBService> GetSelectedServices()
    {
        var selectedSrvs = new List<VMRDBService>();
        var srvBoxes = GetServiceLists();
        foreach (var srvBox in srvBoxes) {
            foreach (var item in srvBox.ListBox.SelectedItems) {
                var srv = item as VMRDBService;
                selectedSrvs.Add(srv);
            }
        }
        return selectedSrvs;
    }

    /// <summary>
    /// Returns only the direct CheckBox children of SpecPanel; boxes nested inside other containers
    /// are not found.
    /// </summary>
    private List<CheckBox> GetSpecBoxes()
    {
        var specBoxes = new List<CheckBox>();
        foreach (var item in SpecPanel.Children) {
            if (item is CheckBox) {
                specBoxes.Add(item as CheckBox);
            }
        }
        return specBoxes;
    }

    /// <summary>
    /// For each selected service, replaces only the categories whose boxes are checked. The window
    /// closes before the message box appears. The message gives the number of selected services,
    /// whatever categories were checked, and with none selected no message is shown.
    /// </summary>
    private void OkBtn_Click(object sender, RoutedEventArgs e)
    {
        var specServices = GetSelectedServices();
        foreach (var service in specServices) {
            if (GraphicSpecBox.IsChecked.GetValueOrDefault()) {
                CopyGraphicSpecs(service);
            }
            if (HangerSpecBox.IsChecked.GetValueOrDefault()) {
                CopyHangerSpecs(service);
            }
            if (SleeveSpecBox.IsChecked.GetValueOrDefault()) {
                CopySleeveSpecs(service);
            }
            if (TagSpecBox.IsChecked.GetValueOrDefault()) {
                CopyTagSpecs(service);
            }
        }
        Window.Close();
        if (specServices.Count > 0) {
            new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "THE SELECTED " + CurrentService.Name + " SPECS HAVE BEEN COPIED TO " + specServices.Count + " SERVICES", true);
        }
    }

    /// <summary>
    /// Clears the target's three hanger spec lists before filling them. Afterwards each list holds
    /// exactly one Copy() result per source entry, in source order, rather than having copies
    /// appended to what was already there.
    /// </summary>
    private void CopyHangerSpecs(VMRDBService ServiceToCopyTo)
    {
        ServiceToCopyTo.RectHangerSpecs.Clear();
        ServiceToCopyTo.RoundHangerSpecs.Clear();
        ServiceToCopyTo.OvalHangerSpecs.Clear();

        foreach (var tspec in CurrentService.RectHangerSpecs) {
            ServiceToCopyTo.RectHangerSpecs.Add(tspec.Copy());
        }
        foreach (var tspec in CurrentService.RoundHangerSpecs) {
            ServiceToCopyTo.RoundHangerSpecs.Add(tspec.Copy());
        }
        foreach (var tspec in CurrentService.OvalHangerSpecs) {
            ServiceToCopyTo.OvalHangerSpecs.Add(tspec.Copy());
        }
    }

    /// <summary>
    /// The three straight horizontal opening specs are single values, replaced by assignment. The
    /// three custom opening lists are cleared and refilled in the same way as the hanger lists.
    /// </summary>
    private void CopySleeveSpecs(VMRDBService ServiceToCopyTo)
    {
        ServiceToCopyTo.RectStraightHorizontalOpeningSpec = CurrentService.RectStraightHorizontalOpeningSpec.Copy();
        ServiceToCopyTo.RoundStraightHorizontalOpeningSpec = CurrentService.RoundStraightHorizontalOpeningSpec.Copy();
        ServiceToCopyTo.OvalStraightHorizontalOpeningSpec = CurrentService.OvalStraightHorizontalOpeningSpec.Copy();

        ServiceToCopyTo.RectCustomOpeningSpecs.Clear();
        foreach (var ospec in CurrentService.RectCustomOpeningSpecs) {
            ServiceToCopyTo.RectCustomOpeningSpecs.Add(ospec.Copy());
        }
        ServiceToCopyTo.RoundCustomOpeningSpecs.Clear();
        foreach (var ospec in CurrentService.RoundCustomOpeningSpecs) {
            ServiceToCopyTo.RoundCustomOpeningSpecs.Add(ospec.Copy());
        }
        ServiceToCopyTo.OvalCustomOpeningSpecs.Clear();
        foreach (var ospec in CurrentService.OvalCustomOpeningSpecs) {
            ServiceToCopyTo.OvalCustomOpeningSpecs.Add(ospec.Copy());
        }
    }

    /// <summary>
    /// Replaces the whole graphic spec object in one assignment.
    /// </summary>
    private void CopyGraphicSpecs(VMRDBService ServiceToCopyTo)
    {
        ServiceToCopyTo.GraphicSpecs = CurrentService.GraphicSpecs.Copy();
    }

    /// <summary>
    /// Replaces 24 tag lists. For each shape (Rect, Round, Oval) and each category (Ductwork,
    /// Pipework, Electrical, Hanger) there is a standard list and a custom list, and each is
    /// cleared and then refilled from the source. Tag lists not named here are left unchanged on
    /// the target.
    /// </summary>
    private void CopyTagSpecs(VMRDBService ServiceToCopyTo)
    {
        ServiceToCopyTo.RectDuctworkTagSpecs.Clear();
        ServiceToCopyTo.RectDuctworkCustomTagSpecs.Clear();
        foreach (var tspec in CurrentService.RectDuctworkTagSpecs) {
            ServiceToCopyTo.RectDuctworkTagSpecs.Add(tspec.Copy());
        }
        foreach (var tspec in CurrentService.RectDuctworkCustomTagSpecs) {
            ServiceToCopyTo.RectDuctworkCustomTagSpecs.Add(tspec.Copy());
        }

        ServiceToCopyTo.RectPipeworkTagSpecs.Clear();
        ServiceToCopyTo.RectPipeworkCustomTagSpecs.Clear();
        foreach (var tspec in CurrentService.RectPipeworkTagSpecs) {
            ServiceToCopyTo.RectPipeworkTagSpecs.Add(tspec.Copy());
        }
        foreach (var tspec in CurrentService.RectPipeworkCustomTagSpecs) {
            ServiceToCopyTo.RectPipeworkCustomTagSpecs.Add(tspec.Copy());
        }

        ServiceToCopyTo.RectElectricalTagSpecs.Clear();
        ServiceToCopyTo.RectElectricalCustomTagSpecs.Clear();
        foreach (var tspec in CurrentService.RectElectricalTagSpecs) {
            ServiceToCopyTo.RectElectricalTagSpecs.Add(tspec.Copy());
        }
        foreach (var tspec in CurrentService.RectElectricalCustomTagSpecs) {
            ServiceToCopyTo.RectElectricalCustomTagSpecs.Add(tspec.Copy());
        }

        ServiceToCopyTo.RectHangerTagSpecs.Clear();
        ServiceToCopyTo.RectHangerCustomTagSpecs.Clear();
        foreach (var tspec in CurrentService.RectHangerTagSpecs) {
            ServiceToCopyTo.RectHangerTagSpecs.Add(tspec.Copy());
        }
        foreach (var tspec in CurrentService.RectHangerCustomTagSpecs) {
            ServiceToCopyTo.RectHangerCustomTagSpecs.Add(tspec.Copy());
        }

        ServiceToCopyTo.RoundDuctworkTagSpecs.Clear();
        ServiceToCopyTo.RoundDuctworkCustomTagSpecs.Clear();
        foreach (var tspec in CurrentService.RoundDuctworkTagSpecs) {
            ServiceToCopyTo.RoundDuctworkTagSpecs.Add(tspec.Copy());
        }
        foreach (var tspec in CurrentService.RoundDuctworkCustomTagSpecs) {
            ServiceToCopyTo.RoundDuctworkCustomTagSpecs.Add(tspec.Copy());
        }

        ServiceToCopyTo.RoundPipeworkTagSpecs.Clear();
        ServiceToCopyTo.RoundPipeworkCustomTagSpecs.Clear();
        foreach (var tspec in CurrentService.RoundPipeworkTagSpecs) {
            ServiceToCopyTo.RoundPipeworkTagSpecs.Add(tspec.Copy());
        }
        foreach (var tspec in CurrentService.RoundPipeworkCustomTagSpecs) {
            ServiceToCopyTo.RoundPipeworkCustomTagSpecs.Add(tspec.Copy());
        }

        ServiceToCopyTo.RoundElectricalTagSpecs.Clear();
        ServiceToCopyTo.RoundElectricalCustomTagSpecs.Clear();
        foreach (var tspec in CurrentService.RoundElectricalTagSpecs) {
            ServiceToCopyTo.RoundElectricalTagSpecs.Add(tspec.Copy());
        }
        foreach (var tspec in CurrentService.RoundElectricalCustomTagSpecs) {
            ServiceToCopyTo.RoundElectricalCustomTagSpecs.Add(tspec.Copy());
        }

        ServiceToCopyTo.RoundHangerTagSpecs.Clear();
        ServiceToCopyTo.RoundHangerCustomTagSpecs.Clear();
        foreach (var tspec in CurrentService.RoundHangerTagSpecs) {
            ServiceToCopyTo.RoundHangerTagSpecs.Add(tspec.Copy());
        }
        foreach (var tspec in CurrentService.RoundHangerCustomTagSpecs) {
            ServiceToCopyTo.RoundHangerCustomTagSpecs.Add(tspec.Copy());
        }

        ServiceToCopyTo.OvalDuctworkTagSpecs.Clear();
        ServiceToCopyTo.OvalDuctworkCustomTagSpecs.Clear();
        foreach (var tspec in CurrentService.OvalDuctworkTagSpecs) {
            ServiceToCopyTo.OvalDuctworkTagSpecs.Add(tspec.Copy());
        }
        foreach (var tspec in CurrentService.OvalDuctworkCustomTagSpecs) {
            ServiceToCopyTo.OvalDuctworkCustomTagSpecs.Add(tspec.Copy());
        }

        ServiceToCopyTo.OvalPipeworkTagSpecs.Clear();
        ServiceToCopyTo.OvalPipeworkCustomTagSpecs.Clear();
        foreach (var tspec in CurrentService.OvalPipeworkTagSpecs) {
            ServiceToCopyTo.OvalPipeworkTagSpecs.Add(tspec.Copy());
        }
        foreach (var tspec in CurrentService.OvalPipeworkCustomTagSpecs) {
            ServiceToCopyTo.OvalPipeworkCustomTagSpecs.Add(tspec.Copy());
        }

        ServiceToCopyTo.OvalElectricalTagSpecs.Clear();
        ServiceToCopyTo.OvalElectricalCustomTagSpecs.Clear();
        foreach (var tspec in CurrentService.OvalElectricalTagSpecs) {
            ServiceToCopyTo.OvalElectricalTagSpecs.Add(tspec.Copy());
        }
        foreach (var tspec in CurrentService.OvalElectricalCustomTagSpecs) {
            ServiceToCopyTo.OvalElectricalCustomTagSpecs.Add(tspec.Copy());
        }

        ServiceToCopyTo.OvalHangerTagSpecs.Clear();
        ServiceToCopyTo.OvalHangerCustomTagSpecs.Clear();
        foreach (var tspec in CurrentService.OvalHangerTagSpecs) {
            ServiceToCopyTo.OvalHangerTagSpecs.Add(tspec.Copy());
        }
        foreach (var tspec in CurrentService.OvalHangerCustomTagSpecs) {
            ServiceToCopyTo.OvalHangerCustomTagSpecs.Add(tspec.Copy());
        }
    }

    #endregion Private Methods
}
