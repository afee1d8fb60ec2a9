/*
 * Turns a selection snapshot into row and list items for the item data palette, and provides
 * handlers that Revit runs through external events. DimensionItem and CustomDataItem build their
 * controls from a selected dimension or custom data entry, and show the literal "VARIES" when the
 * snapshot reports that a value varies. The parts-based box items hold a group of parts and build
 * their display text in ToString, mostly from the first part. ChangePartsEvent and
 * ChangePartsEventWithArgument store a delegate and run it when Revit calls Execute, sending any
 * exception as text to VMREVIT.HandleError.
 */
using Autodesk.Revit.DB;
using MELRALOR.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELVANOR
{
    public partial class ItemDataPalette : UserControl
    {
    }

    public class DimensionItem
    {
        /// <summary>
        /// Snapshot this row was built from; each of the three boxes stores this item in its Tag,
        /// so a handler can get back to the row from the control that raised an event.
        /// </summary>
        public readonly SelectionMonitor.SelectedDimension SelectedDimension;
        public readonly System.Windows.Controls.TextBox DimensionNameBox = new();
        public readonly MELRALOR.UI.ComboBox DimensionSettingBox = new();
        public readonly TextBoxWrapper DimensionValueBox = new();

        public DimensionItem(SelectionMonitor.SelectedDimension NewSelectedDimension)
        {
            SelectedDimension = NewSelectedDimension;
            DimensionNameBox.Text = SelectedDimension.DimDef.Name.ToUpper();
            // A varying setting shows "VARIES" instead of a string, and that text also decides
            // below whether the setting box is enabled.
            if (SelectedDimension.Setting.Varies)
            {
                DimensionSettingBox.SelectedText = "VARIES";
            }
            else
            {
                DimensionSettingBox.SelectedText = SelectedDimension.Setting.String;
            }
            if (SelectedDimension.Value.Varies)
            {
                DimensionValueBox.SelectedText = "VARIES";
            }
            else
            {
                DimensionValueBox.SelectedText = SelectedDimension.Value.String;
            }
            InitUI();
        }

        /// <summary>
        /// All three boxes start disabled, and the name box is never enabled. The border widths (2
        /// left on the name, 2 right on the value) draw the three boxes as one framed row.
        /// </summary>
        private void InitUI()
        {
            DimensionNameBox.IsEnabled = false;
            DimensionNameBox.BorderThickness = new Thickness(2, 0, 1, 2);
            DimensionNameBox.Tag = this;
            DimensionSettingBox.IsEnabled = false;
            DimensionSettingBox.BorderThickness = new Thickness(1, 0, 1, 2);
            DimensionSettingBox.Tag = this;
            DimensionValueBox.IsEnabled = false;
            DimensionValueBox.BorderThickness = new Thickness(1, 0, 2, 2);
            DimensionValueBox.Tag = this;
            // Only modifiable definitions get an editable value, and only they can get an editable
            // setting.
            if (SelectedDimension.DimDef.IsModifiable)
            {
                DimensionValueBox.IsEnabled = true;
                // The setting box is enabled and filled when there is more than one option, or one
                // option that differs from the shown text. With options ["A"], showing "A" leaves
                // it disabled and empty, while showing "VARIES" enables it with one item. With
                // zero options it stays disabled.
                if ((SelectedDimension.SettingOptions.Count == 1 && DimensionSettingBox.SelectedText != SelectedDimension.SettingOptions[0]) || SelectedDimension.SettingOptions.Count > 1)
                {
                    DimensionSettingBox.IsEnabled = true;
                    foreach (string option in SelectedDimension.SettingOptions)
                    {
                        DimensionSettingBox.Items.Add(option);
                    }
                }
            }
        }
    }

    public class CustomDataItem
    {
        public readonly SelectionMonitor.SelectedCustomData SelectedCustomData;
        /// <summary>
        /// Raised with this item as sender, so listeners know which custom data row received the
        /// key.
        /// </summary>
        public event EventHandler<KeyEventArgs> OnKeyDownHandler;
        public readonly CustomDataControl DataControl = new();

        public CustomDataItem(SelectionMonitor.SelectedCustomData NewSelectedCustomData)
        {
            SelectedCustomData = NewSelectedCustomData;
            DataControl.Label.Text = SelectedCustomData.Definition.GetName();
            if (SelectedCustomData.Value.Varies)
            {
                DataControl.Box.Text = "VARIES";
            }
            else
            {
                DataControl.Box.Text = SelectedCustomData.Value.String;
            }
            // Key presses in the data control are re-raised through OnKeyDownHandler.
            DataControl.CustomKeydownHandler += Box_PreviewKeyDown;
        }

        private void Box_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RaiseKeyDown(e);
        }

        /// <summary>
        /// Virtual so a subclass can change how the key event is forwarded; the null check makes it
        /// a no-op when nobody listens.
        /// </summary>
        protected virtual void RaiseKeyDown(KeyEventArgs e)
        {
            OnKeyDownHandler?.Invoke(this, e);
        }
    }

    public class ItemBoxItem
    {
        public readonly List<FabricationPart> Parts;

        public ItemBoxItem(List<FabricationPart> NewParts)
        {
            Parts = NewParts;
        }

        /// <summary>
        /// Takes the first part whose IsValidObject is true, so deleted parts in the group are
        /// skipped. A group of 3 reads "(3) NAME (id)" and a single part reads "NAME (id)". It
        /// returns "" if no part is valid or the family parameter is missing.
        /// </summary>
        public override string ToString()
        {
            FabricationPart validPart = Parts.FirstOrDefault(x => x.IsValidObject);
            if (validPart != null)
            {
                Parameter familyParameter = validPart.get_Parameter(BuiltInParameter.ELEM_FAMILY_PARAM);
                if (familyParameter != null)
                {
                    string name = familyParameter.AsValueString().ToUpper();
                    if (Parts.Count == 1)
                    {
                        return name + " (" + validPart.ItemCustomId.ToString() + ")";
                    }
                    return "(" + Parts.Count.ToString() + ") " + name + " (" + validPart.ItemCustomId.ToString() + ")";
                }
            }
            return "";
        }
    }

    public class SizeBoxItem
    {
        public readonly List<FabricationPart> Parts;

        public SizeBoxItem(List<FabricationPart> NewParts)
        {
            Parts = NewParts;
        }

        /// <summary>
        /// Only the first part is read, on the assumption that the group shares one size; an empty
        /// group reads "".
        /// </summary>
        public override string ToString()
        {
            if (Parts.Count == 0)
            {
                return "";
            }
            return FabricationPartExtensions.GetSizeString(Parts[0]);
        }
    }

    public class LengthBoxItem
    {
        public readonly List<FabricationPart> Parts;

        public LengthBoxItem(List<FabricationPart> NewParts)
        {
            Parts = NewParts;
        }

        public override string ToString()
        {
            if (Parts.Count == 0)
            {
                return "";
            }
            double length = FabricationPartExtensions.GetLengthDimValueOrCenterLineLength(Parts[0]);
            // The length is formatted with the document's units under the duct size spec, with the
            // editing flag set to true.
            return UnitFormatUtils.Format(VMREVIT.Document.GetUnits(), SpecTypeId.DuctSize, length, true, new FormatValueOptions());
        }
    }

    public class MaterialThicknessBoxItem
    {
        public readonly List<FabricationPart> Parts;

        public MaterialThicknessBoxItem(List<FabricationPart> NewParts)
        {
            Parts = NewParts;
        }

        public override string ToString()
        {
            if (Parts.Count == 0)
            {
                return "";
            }
            // MaterialThickness is in Revit's internal feet; the helper converts it before it is
            // turned into text.
            return RevitMethods.FeetToInchOrMM(Parts[0].MaterialThickness).ToString();
        }
    }

    public class ServiceTypeBoxItem
    {
        public readonly List<FabricationPart> Parts;

        public ServiceTypeBoxItem(List<FabricationPart> NewParts)
        {
            Parts = NewParts;
        }

        public override string ToString()
        {
            // An empty group reads "NONE" here, whereas the other part box items return "".
            if (Parts.Count == 0)
            {
                return "NONE";
            }
            return FabricationPartExtensions.GetServiceType(Parts[0]).ToString();
        }
    }

    public class LevelBoxItem
    {
        public readonly Level Level;

        public LevelBoxItem(Level NewLevel)
        {
            Level = NewLevel;
        }

        public override string ToString()
        {
            return Level.Name.ToUpper();
        }
    }

    /// <summary>
    /// Revit calls Execute in an API context after the external event is raised, and GetName
    /// supplies the name the interface requires.
    /// </summary>
    public class ChangePartsEvent : Autodesk.Revit.UI.IExternalEventHandler
    {
        public ChangePartsEvent(string NewName, Action NewMethod)
        {
            Name = NewName;
            Method = NewMethod;
        }

        public void Execute(Autodesk.Revit.UI.UIApplication app)
        {
            try
            {
                Method();
            }
            catch (System.Exception e)
            {
                VMREVIT.HandleError(e.ToString());
            }
        }
        public string GetName()
        {
            return Name;
        }
        private string Name;
        private Action Method;
    }
    public class ChangePartsEventWithArgument : Autodesk.Revit.UI.IExternalEventHandler
    {
        public ChangePartsEventWithArgument(string NewName, Action<object> NewMethod)
        {
            Name = NewName;
            Method = NewMethod;
        }
        /// <summary>
        /// Must be set before the event is raised; Execute reads the value current at the moment
        /// Revit runs it.
        /// </summary>
        public object Argument { get; set; }

        public void Execute(Autodesk.Revit.UI.UIApplication app)
        {
            try
            {
                Method(Argument!);
            }
            catch (System.Exception e)
            {
                VMREVIT.HandleError(e.ToString());
            }
        }
        public string GetName()
        {
            return Name;
        }
        private string Name;
        private Action<object> Method;
    }
}
