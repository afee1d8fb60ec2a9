/*
 * Connects the service editor's controls to whatever service is held in SelectedService, so that
 * edits in the window are written back into that service's settings objects. Bind reads the
 * service's graphic, hanger, tag and opening settings. It assigns them as grid row sources or as
 * binding sources for single boxes, and fills each combo column or box with a choice list. Choice
 * lists are built once per call and shared by every control that offers the same choices. Custom
 * tag grids are fed from collections held by the window rather than by the service. Bind has to
 * run again whenever SelectedService changes, because every source is captured at binding time.
 */
using Autodesk.Revit.DB;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using MELRALOR.UI;
using System.Windows.Interop;
using Res = WELVANOR.Properties.Resources;
using DataGrid = System.Windows.Controls.DataGrid;
using System.Windows.Data;
using Autodesk.Windows;
using Binding = System.Windows.Data.Binding;

namespace WELVANOR
{
    /// <summary>
    /// Interaction logic for ServicesWindow.xaml
    /// </summary>
    public partial class ServicesWindow : UserControl
    {
        /// <summary>
        /// Rebuilds every binding against the current SelectedService, so SelectedService must not
        /// be null; its GraphicSpecs is dereferenced first. Calling Bind more than once is
        /// expected. SetBinding replaces any earlier binding on the same dependency property, and
        /// ItemsSource assignments overwrite earlier ones, so controls end up tied only to the
        /// newest service. Choice lists fetched here, such as the hanger and tag type lists, are
        /// captured as they are at call time and are not refreshed until the next call.
        /// </summary>
        private void Bind()
        {
            // TwoWay with PropertyChanged pushes each change of the picker's color string into
            // GraphicSpecs.LineColor at once rather than on focus loss. The source is the
            // GraphicSpecs object itself, so replacing GraphicSpecs on the service later would
            // leave the picker writing into the old object until Bind runs again.
            Binding b = new Binding("LineColor") { Source = SelectedService.GraphicSpecs, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            // ColorStringProperty is the picker's dependency property;
            // BindingOperations.SetBinding is used here instead of the SetBinding instance method,
            // and both attach the same way.
            BindingOperations.SetBinding(GraphicSpecsBox, ColorPicker.ColorStringProperty, b);
            // Detaches the picker's own left-click handler so that, after this, a left click on
            // this picker runs only the window's handler added below.
            GraphicSpecsBox.MouseLeftButtonDown -= GraphicSpecsBox.UserControl_MouseLeftButtonDown;
            // Removing before adding keeps exactly one subscription of the window handler however
            // many times Bind runs; removing a handler that is not subscribed does nothing, so the
            // first call is harmless. Without this pair, each call to Bind would add another copy
            // and one click would run the handler once per earlier call.
            GraphicSpecsBox.MouseLeftButtonDown -= GraphicSpecsBox_MouseLeftButtonDown;
            GraphicSpecsBox.MouseLeftButtonDown += GraphicSpecsBox_MouseLeftButtonDown;

            // The hanger type names come from the selected service, so each service offers its own
            // set of choices.
            var hangerTypeList = SelectedService.GetHangerList();
            // A blank entry at index 0 gives each hanger row a way to carry no hanger type. For
            // example, a service returning A and B yields the choices "", A, B. The list is
            // mutated in place, so GetHangerList must return a modifiable list.
            hangerTypeList.Insert(0, "");

            // Settings - Hangers Binding -- RECT
            RectHangerSpecDataGrid.ItemsSource = SelectedService.RectHangerSpecs;
            // The same list instance, blank entry included, is shared by the rect, round and oval
            // hanger type columns, so the insert above happens only once for all three.
            RectHangerTypeColumn.ItemsSource = hangerTypeList;

            // Settings - Hangers Binding -- ROUND
            RoundHangerSpecDataGrid.ItemsSource = SelectedService.RoundHangerSpecs;
            RoundHangerTypeColumn.ItemsSource = hangerTypeList;

            // Settings - Hangers Binding -- OVAL
            OvalHangerSpecDataGrid.ItemsSource = SelectedService.OvalHangerSpecs;
            OvalHangerTypeColumn.ItemsSource = hangerTypeList;

            // Settings - Tags Binding
            // RECT
            var rectDuctworkTypeList = GetFabTagList(BuiltInCategory.OST_FabricationDuctworkTags);
            // Tag type lists are fetched once per fabrication tag category and reused across the
            // rect, round and oval grids, so the rect prefix on these variables does not limit
            // them to rectangular grids.
            var rectPipeworkTypeList = GetFabTagList(BuiltInCategory.OST_FabricationPipeworkTags);
            // The electrical grids take their choices from the fabrication containment tag
            // category.
            var rectElectricalTypeList = GetFabTagList(BuiltInCategory.OST_FabricationContainmentTags);
            // The hanger tag grids get their type choices from the fabrication hanger tag
            // category, separate from the hanger type list built above for the hanger spec grids.
            var rectHangerTypeList = GetFabTagList(BuiltInCategory.OST_FabricationHangerTags);
            // Ductwork
            RectDuctworkTagsDataGrid.ItemsSource = SelectedService.RectDuctworkTagSpecs;
            // Ductwork tag rows may only pick from ductwork tag types, keeping each grid's type
            // choices within its own category.
            RectDuctworkTagsTypeColumn.ItemsSource = rectDuctworkTypeList;
            // The length, width and auto-tag choice lists are window members shared by every tag
            // grid, so changing one of those lists affects all columns that use it.
            RectDuctworkTagsLengthLocationColumn.ItemsSource = TagLengthLocationList;
            RectDuctworkTagsWidthLocationColumn.ItemsSource = TagWidthLocationList;
            RectDuctworkTagsAutoTagColumn.ItemsSource = TagAutoTagList;
            // Pipework
            RectPipeworkTagsDataGrid.ItemsSource = SelectedService.RectPipeworkTagSpecs;
            RectPipeworkTagsTypeColumn.ItemsSource = rectPipeworkTypeList;
            RectPipeworkTagsLengthLocationColumn.ItemsSource = TagLengthLocationList;
            RectPipeworkTagsWidthLocationColumn.ItemsSource = TagWidthLocationList;
            RectPipeworkTagsAutoTagColumn.ItemsSource = TagAutoTagList;
            // Electrical
            RectElectricalTagsDataGrid.ItemsSource = SelectedService.RectElectricalTagSpecs;
            RectElectricalTagsTypeColumn.ItemsSource = rectElectricalTypeList;
            RectElectricalTagsLengthLocationColumn.ItemsSource = TagLengthLocationList;
            RectElectricalTagsWidthLocationColumn.ItemsSource = TagWidthLocationList;
            RectElectricalTagsAutoTagColumn.ItemsSource = TagAutoTagList;
            // Hanger
            RectHangerTagsDataGrid.ItemsSource = SelectedService.RectHangerTagSpecs;
            RectHangerTagsTypeColumn.ItemsSource = rectHangerTypeList;
            // Hanger tag grids use HangerTagLocationList for their length location column and bind
            // no width location column, unlike the ductwork, pipework and electrical grids.
            RectHangerTagsLengthLocationColumn.ItemsSource = HangerTagLocationList;
            RectHangerTagsAutoTagColumn.ItemsSource = TagAutoTagList;
            // Ductwork Custom
            RectDuctworkCustomTagsDataGrid.ItemsSource = RectDuctworkCustomTags;
            RectDuctworkCustomTagsTypeColumn.ItemsSource = rectDuctworkTypeList;
            RectDuctworkCustomTagsLengthLocationColumn.ItemsSource = TagLengthLocationList;
            RectDuctworkCustomTagsWidthLocationColumn.ItemsSource = TagWidthLocationList;
            RectDuctworkCustomTagsAutoTagColumn.ItemsSource = TagAutoTagList;
            // Pipework Custom
            RectPipeworkCustomTagsDataGrid.ItemsSource = RectPipeworkCustomTags;
            RectPipeworkCustomTagsTypeColumn.ItemsSource = rectPipeworkTypeList;
            RectPipeworkCustomTagsLengthLocationColumn.ItemsSource = TagLengthLocationList;
            RectPipeworkCustomTagsWidthLocationColumn.ItemsSource = TagWidthLocationList;
            RectPipeworkCustomTagsAutoTagColumn.ItemsSource = TagAutoTagList;
            // Electrical Custom
            RectElectricalCustomTagsDataGrid.ItemsSource = RectElectricalCustomTags;
            RectElectricalCustomTagsTypeColumn.ItemsSource = rectElectricalTypeList;
            RectElectricalCustomTagsLengthLocationColumn.ItemsSource = TagLengthLocationList;
            RectElectricalCustomTagsWidthLocationColumn.ItemsSource = TagWidthLocationList;
            RectElectricalCustomTagsAutoTagColumn.ItemsSource = TagAutoTagList;
            // Hanger Custom
            RectHangerCustomTagsDataGrid.ItemsSource = RectHangerCustomTags;
            // Custom hanger tags reuse the hanger tag type list and hanger location list exactly
            // like the standard hanger tag grid above.
            RectHangerCustomTagsTypeColumn.ItemsSource = rectHangerTypeList;
            RectHangerCustomTagsLengthLocationColumn.ItemsSource = HangerTagLocationList;
            RectHangerCustomTagsAutoTagColumn.ItemsSource = TagAutoTagList;

            // ROUND
            // Ductwork
            RoundDuctworkTagsDataGrid.ItemsSource = SelectedService.RoundDuctworkTagSpecs;
            // Round grids reuse the category lists fetched for the rect grids, because the lists
            // depend only on the tag category and not on the duct shape.
            RoundDuctworkTagsTypeColumn.ItemsSource = rectDuctworkTypeList;
            RoundDuctworkTagsLengthLocationColumn.ItemsSource = TagLengthLocationList;
            RoundDuctworkTagsWidthLocationColumn.ItemsSource = TagWidthLocationList;
            RoundDuctworkTagsAutoTagColumn.ItemsSource = TagAutoTagList;
            // Pipework
            RoundPipeworkTagsDataGrid.ItemsSource = SelectedService.RoundPipeworkTagSpecs;
            RoundPipeworkTagsTypeColumn.ItemsSource = rectPipeworkTypeList;
            RoundPipeworkTagsLengthLocationColumn.ItemsSource = TagLengthLocationList;
            RoundPipeworkTagsWidthLocationColumn.ItemsSource = TagWidthLocationList;
            RoundPipeworkTagsAutoTagColumn.ItemsSource = TagAutoTagList;
            // Electrical
            RoundElectricalTagsDataGrid.ItemsSource = SelectedService.RoundElectricalTagSpecs;
            RoundElectricalTagsTypeColumn.ItemsSource = rectElectricalTypeList;
            RoundElectricalTagsLengthLocationColumn.ItemsSource = TagLengthLocationList;
            RoundElectricalTagsWidthLocationColumn.ItemsSource = TagWidthLocationList;
            RoundElectricalTagsAutoTagColumn.ItemsSource = TagAutoTagList;
            // Hanger
            RoundHangerTagsDataGrid.ItemsSource = SelectedService.RoundHangerTagSpecs;
            // Round hanger tags follow the rect hanger pattern: hanger tag types, hanger
            // locations, and no width location column.
            RoundHangerTagsTypeColumn.ItemsSource = rectHangerTypeList;
            RoundHangerTagsLengthLocationColumn.ItemsSource = HangerTagLocationList;
            RoundHangerTagsAutoTagColumn.ItemsSource = TagAutoTagList;
            // Ductwork Custom
            RoundDuctworkCustomTagsDataGrid.ItemsSource = RoundDuctworkCustomTags;
            RoundDuctworkCustomTagsTypeColumn.ItemsSource = rectDuctworkTypeList;
            RoundDuctworkCustomTagsLengthLocationColumn.ItemsSource = TagLengthLocationList;
            RoundDuctworkCustomTagsWidthLocationColumn.ItemsSource = TagWidthLocationList;
            RoundDuctworkCustomTagsAutoTagColumn.ItemsSource = TagAutoTagList;
            // Pipework Custom
            RoundPipeworkCustomTagsDataGrid.ItemsSource = RoundPipeworkCustomTags;
            RoundPipeworkCustomTagsTypeColumn.ItemsSource = rectPipeworkTypeList;
            RoundPipeworkCustomTagsLengthLocationColumn.ItemsSource = TagLengthLocationList;
            RoundPipeworkCustomTagsWidthLocationColumn.ItemsSource = TagWidthLocationList;
            RoundPipeworkCustomTagsAutoTagColumn.ItemsSource = TagAutoTagList;
            // Electrical Custom
            RoundElectricalCustomTagsDataGrid.ItemsSource = RoundElectricalCustomTags;
            RoundElectricalCustomTagsTypeColumn.ItemsSource = rectElectricalTypeList;
            RoundElectricalCustomTagsLengthLocationColumn.ItemsSource = TagLengthLocationList;
            RoundElectricalCustomTagsWidthLocationColumn.ItemsSource = TagWidthLocationList;
            RoundElectricalCustomTagsAutoTagColumn.ItemsSource = TagAutoTagList;
            // Hanger Custom
            RoundHangerCustomTagsDataGrid.ItemsSource = RoundHangerCustomTags;
            RoundHangerCustomTagsTypeColumn.ItemsSource = rectHangerTypeList;
            RoundHangerCustomTagsLengthLocationColumn.ItemsSource = HangerTagLocationList;
            RoundHangerCustomTagsAutoTagColumn.ItemsSource = TagAutoTagList;

            // OVAL
            // Ductwork
            OvalDuctworkTagsDataGrid.ItemsSource = SelectedService.OvalDuctworkTagSpecs;
            // Oval grids repeat the round pattern, again reusing the category lists fetched once
            // at the top of the tag section.
            OvalDuctworkTagsTypeColumn.ItemsSource = rectDuctworkTypeList;
            OvalDuctworkTagsLengthLocationColumn.ItemsSource = TagLengthLocationList;
            OvalDuctworkTagsWidthLocationColumn.ItemsSource = TagWidthLocationList;
            OvalDuctworkTagsAutoTagColumn.ItemsSource = TagAutoTagList;
            // Pipework
            OvalPipeworkTagsDataGrid.ItemsSource = SelectedService.OvalPipeworkTagSpecs;
            OvalPipeworkTagsTypeColumn.ItemsSource = rectPipeworkTypeList;
            OvalPipeworkTagsLengthLocationColumn.ItemsSource = TagLengthLocationList;
            OvalPipeworkTagsWidthLocationColumn.ItemsSource = TagWidthLocationList;
            OvalPipeworkTagsAutoTagColumn.ItemsSource = TagAutoTagList;
            // Electrical
            OvalElectricalTagsDataGrid.ItemsSource = SelectedService.OvalElectricalTagSpecs;
            OvalElectricalTagsTypeColumn.ItemsSource = rectElectricalTypeList;
            OvalElectricalTagsLengthLocationColumn.ItemsSource = TagLengthLocationList;
            OvalElectricalTagsWidthLocationColumn.ItemsSource = TagWidthLocationList;
            OvalElectricalTagsAutoTagColumn.ItemsSource = TagAutoTagList;
            // Hanger
            OvalHangerTagsDataGrid.ItemsSource = SelectedService.OvalHangerTagSpecs;
            // Oval hanger tags, like the other hanger tag grids, have no width location column.
            OvalHangerTagsTypeColumn.ItemsSource = rectHangerTypeList;
            OvalHangerTagsLengthLocationColumn.ItemsSource = HangerTagLocationList;
            OvalHangerTagsAutoTagColumn.ItemsSource = TagAutoTagList;
            // Ductwork Custom
            OvalDuctworkCustomTagsDataGrid.ItemsSource = OvalDuctworkCustomTags;
            OvalDuctworkCustomTagsTypeColumn.ItemsSource = rectDuctworkTypeList;
            OvalDuctworkCustomTagsLengthLocationColumn.ItemsSource = TagLengthLocationList;
            OvalDuctworkCustomTagsWidthLocationColumn.ItemsSource = TagWidthLocationList;
            OvalDuctworkCustomTagsAutoTagColumn.ItemsSource = TagAutoTagList;
            // Pipework Custom
            OvalPipeworkCustomTagsDataGrid.ItemsSource = OvalPipeworkCustomTags;
            OvalPipeworkCustomTagsTypeColumn.ItemsSource = rectPipeworkTypeList;
            OvalPipeworkCustomTagsLengthLocationColumn.ItemsSource = TagLengthLocationList;
            OvalPipeworkCustomTagsWidthLocationColumn.ItemsSource = TagWidthLocationList;
            OvalPipeworkCustomTagsAutoTagColumn.ItemsSource = TagAutoTagList;
            // Electrical Custom
            OvalElectricalCustomTagsDataGrid.ItemsSource = OvalElectricalCustomTags;
            OvalElectricalCustomTagsTypeColumn.ItemsSource = rectElectricalTypeList;
            OvalElectricalCustomTagsLengthLocationColumn.ItemsSource = TagLengthLocationList;
            OvalElectricalCustomTagsWidthLocationColumn.ItemsSource = TagWidthLocationList;
            OvalElectricalCustomTagsAutoTagColumn.ItemsSource = TagAutoTagList;
            // Hanger Custom
            OvalHangerCustomTagsDataGrid.ItemsSource = OvalHangerCustomTags;
            // Oval custom hanger tags share the same hanger type and location lists as every other
            // hanger tag grid.
            OvalHangerCustomTagsTypeColumn.ItemsSource = rectHangerTypeList;
            OvalHangerCustomTagsLengthLocationColumn.ItemsSource = HangerTagLocationList;
            OvalHangerCustomTagsAutoTagColumn.ItemsSource = TagAutoTagList;

            // Custom Tags
            UpdateCustomTags();

            // Opening Binding
            // Types
            var openingTypeList = SelectedService.GetOpeningList();
            // Orientation is chosen per row only in the custom opening grids. Each straight
            // opening has a separate horizontal and a separate vertical spec object, so its
            // orientation is fixed by which spec it is. This list is built fresh on each call and
            // shared by the three custom opening grids. Unlike the hanger list, the opening type
            // list gets no blank entry, so it offers only what GetOpeningList returns.
            var openingOrientationList = new List<string>() { "HORIZONTAL", "VERTICAL" };

            // RECT
            RectStraightHorizontalOpeningTypeBox.ItemsSource = openingTypeList;
            // With no SelectedValuePath, SelectedValue is compared with the list items themselves,
            // so the spec's Type shows as selected only when it equals one of the opening type
            // strings. These bindings use the property defaults, TwoWay for SelectedValue and
            // Text. Values therefore reach the spec when the user edits them, but the spec object
            // itself is captured now.
            RectStraightHorizontalOpeningTypeBox.SetBinding(ComboBox.SelectedValueProperty, new Binding("Type") { Source = SelectedService.RectStraightHorizontalOpeningSpec });
            // TextBox.Text updates its source on focus loss by default, so typed values reach the
            // spec only when the box loses focus, unlike the color picker above. If the target
            // property is not a string, WPF converts the text and leaves the spec unchanged when
            // the conversion fails.
            RectStraightHorizontalOpeningAddWidthBox.SetBinding(TextBox.TextProperty, new Binding("AddWidth") { Source = SelectedService.RectStraightHorizontalOpeningSpec });
            RectStraightHorizontalOpeningAddHeightBox.SetBinding(TextBox.TextProperty, new Binding("AddHeight") { Source = SelectedService.RectStraightHorizontalOpeningSpec });
            RectStraightHorizontalOpeningSizeIncrementBox.SetBinding(TextBox.TextProperty, new Binding("SizeIncrement") { Source = SelectedService.RectStraightHorizontalOpeningSpec });
            // The include-insulation combo is filled before its SelectedValue is bound. The spec's
            // IncludeInsulation must equal an entry of OpeningIncludeInsulationList to appear
            // selected.
            RectStraightHorizontalOpeningIncludeInsulationBox.ItemsSource = OpeningIncludeInsulationList;
            RectStraightHorizontalOpeningIncludeInsulationBox.SetBinding(ComboBox.SelectedValueProperty, new Binding("IncludeInsulation") { Source = SelectedService.RectStraightHorizontalOpeningSpec });
            RectStraightHorizontalOpeningAddLengthBox.SetBinding(TextBox.TextProperty, new Binding("AddLength") { Source = SelectedService.RectStraightHorizontalOpeningSpec });
            RectStraightHorizontalOpeningLengthIncrementBox.SetBinding(TextBox.TextProperty, new Binding("LengthIncrement") { Source = SelectedService.RectStraightHorizontalOpeningSpec });
            RectStraightHorizontalOpeningWidthOffsetBox.SetBinding(TextBox.TextProperty, new Binding("WidthOffset") { Source = SelectedService.RectStraightHorizontalOpeningSpec });
            RectStraightHorizontalOpeningHeightOffsetBox.SetBinding(TextBox.TextProperty, new Binding("HeightOffset") { Source = SelectedService.RectStraightHorizontalOpeningSpec });
            // The Data box binds the spec's Data property as free text in the same way as the
            // numeric boxes.
            RectStraightHorizontalOpeningDataBox.SetBinding(TextBox.TextProperty, new Binding("Data") { Source = SelectedService.RectStraightHorizontalOpeningSpec });

            // The vertical straight opening repeats the horizontal set of boxes, bound to its own
            // spec object, so editing one orientation never changes the other.
            RectStraightVerticalOpeningTypeBox.ItemsSource = openingTypeList;
            RectStraightVerticalOpeningTypeBox.SetBinding(ComboBox.SelectedValueProperty, new Binding("Type") { Source = SelectedService.RectStraightVerticalOpeningSpec });
            RectStraightVerticalOpeningAddWidthBox.SetBinding(TextBox.TextProperty, new Binding("AddWidth") { Source = SelectedService.RectStraightVerticalOpeningSpec });
            RectStraightVerticalOpeningAddHeightBox.SetBinding(TextBox.TextProperty, new Binding("AddHeight") { Source = SelectedService.RectStraightVerticalOpeningSpec });
            RectStraightVerticalOpeningSizeIncrementBox.SetBinding(TextBox.TextProperty, new Binding("SizeIncrement") { Source = SelectedService.RectStraightVerticalOpeningSpec });
            RectStraightVerticalOpeningIncludeInsulationBox.ItemsSource = OpeningIncludeInsulationList;
            RectStraightVerticalOpeningIncludeInsulationBox.SetBinding(ComboBox.SelectedValueProperty, new Binding("IncludeInsulation") { Source = SelectedService.RectStraightVerticalOpeningSpec });
            RectStraightVerticalOpeningAddLengthBox.SetBinding(TextBox.TextProperty, new Binding("AddLength") { Source = SelectedService.RectStraightVerticalOpeningSpec });
            RectStraightVerticalOpeningLengthIncrementBox.SetBinding(TextBox.TextProperty, new Binding("LengthIncrement") { Source = SelectedService.RectStraightVerticalOpeningSpec });
            RectStraightVerticalOpeningWidthOffsetBox.SetBinding(TextBox.TextProperty, new Binding("WidthOffset") { Source = SelectedService.RectStraightVerticalOpeningSpec });
            RectStraightVerticalOpeningHeightOffsetBox.SetBinding(TextBox.TextProperty, new Binding("HeightOffset") { Source = SelectedService.RectStraightVerticalOpeningSpec });
            RectStraightVerticalOpeningDataBox.SetBinding(TextBox.TextProperty, new Binding("Data") { Source = SelectedService.RectStraightVerticalOpeningSpec });

            // Custom rect openings are rows in a grid rather than single boxes. Each row picks its
            // own type, orientation and insulation choice from the same lists used by the straight
            // opening boxes.
            RectCustomOpeningSpecDataGrid.ItemsSource = SelectedService.RectCustomOpeningSpecs;
            RectCustomOpeningTypeColumn.ItemsSource = openingTypeList;
            RectCustomOpeningOrientationColumn.ItemsSource = openingOrientationList;
            RectCustomOpeningIncludeInsulationColumn.ItemsSource = OpeningIncludeInsulationList;

            // ROUND
            RoundStraightHorizontalOpeningTypeBox.ItemsSource = openingTypeList;
            // Round straight openings bind no AddHeight box; only AddWidth, SizeIncrement, the
            // length settings and both offsets are editable for round sections.
            RoundStraightHorizontalOpeningTypeBox.SetBinding(ComboBox.SelectedValueProperty, new Binding("Type") { Source = SelectedService.RoundStraightHorizontalOpeningSpec });
            RoundStraightHorizontalOpeningAddWidthBox.SetBinding(TextBox.TextProperty, new Binding("AddWidth") { Source = SelectedService.RoundStraightHorizontalOpeningSpec });
            RoundStraightHorizontalOpeningSizeIncrementBox.SetBinding(TextBox.TextProperty, new Binding("SizeIncrement") { Source = SelectedService.RoundStraightHorizontalOpeningSpec });
            RoundStraightHorizontalOpeningIncludeInsulationBox.ItemsSource = OpeningIncludeInsulationList;
            RoundStraightHorizontalOpeningIncludeInsulationBox.SetBinding(ComboBox.SelectedValueProperty, new Binding("IncludeInsulation") { Source = SelectedService.RoundStraightHorizontalOpeningSpec });
            RoundStraightHorizontalOpeningAddLengthBox.SetBinding(TextBox.TextProperty, new Binding("AddLength") { Source = SelectedService.RoundStraightHorizontalOpeningSpec });
            RoundStraightHorizontalOpeningLengthIncrementBox.SetBinding(TextBox.TextProperty, new Binding("LengthIncrement") { Source = SelectedService.RoundStraightHorizontalOpeningSpec });
            RoundStraightHorizontalOpeningWidthOffsetBox.SetBinding(TextBox.TextProperty, new Binding("WidthOffset") { Source = SelectedService.RoundStraightHorizontalOpeningSpec });
            RoundStraightHorizontalOpeningHeightOffsetBox.SetBinding(TextBox.TextProperty, new Binding("HeightOffset") { Source = SelectedService.RoundStraightHorizontalOpeningSpec });
            RoundStraightHorizontalOpeningDataBox.SetBinding(TextBox.TextProperty, new Binding("Data") { Source = SelectedService.RoundStraightHorizontalOpeningSpec });


            // The round vertical set mirrors the round horizontal set, including the missing
            // AddHeight box, against its own spec.
            RoundStraightVerticalOpeningTypeBox.ItemsSource = openingTypeList;
            RoundStraightVerticalOpeningTypeBox.SetBinding(ComboBox.SelectedValueProperty, new Binding("Type") { Source = SelectedService.RoundStraightVerticalOpeningSpec });
            RoundStraightVerticalOpeningAddWidthBox.SetBinding(TextBox.TextProperty, new Binding("AddWidth") { Source = SelectedService.RoundStraightVerticalOpeningSpec });
            RoundStraightVerticalOpeningSizeIncrementBox.SetBinding(TextBox.TextProperty, new Binding("SizeIncrement") { Source = SelectedService.RoundStraightVerticalOpeningSpec });
            RoundStraightVerticalOpeningIncludeInsulationBox.ItemsSource = OpeningIncludeInsulationList;
            RoundStraightVerticalOpeningIncludeInsulationBox.SetBinding(ComboBox.SelectedValueProperty, new Binding("IncludeInsulation") { Source = SelectedService.RoundStraightVerticalOpeningSpec });
            RoundStraightVerticalOpeningAddLengthBox.SetBinding(TextBox.TextProperty, new Binding("AddLength") { Source = SelectedService.RoundStraightVerticalOpeningSpec });
            RoundStraightVerticalOpeningLengthIncrementBox.SetBinding(TextBox.TextProperty, new Binding("LengthIncrement") { Source = SelectedService.RoundStraightVerticalOpeningSpec });
            RoundStraightVerticalOpeningWidthOffsetBox.SetBinding(TextBox.TextProperty, new Binding("WidthOffset") { Source = SelectedService.RoundStraightVerticalOpeningSpec });
            RoundStraightVerticalOpeningHeightOffsetBox.SetBinding(TextBox.TextProperty, new Binding("HeightOffset") { Source = SelectedService.RoundStraightVerticalOpeningSpec });
            RoundStraightVerticalOpeningDataBox.SetBinding(TextBox.TextProperty, new Binding("Data") { Source = SelectedService.RoundStraightVerticalOpeningSpec });

            // The round custom opening grid shares the opening type, orientation and insulation
            // lists with the rect and oval grids.
            RoundCustomOpeningSpecDataGrid.ItemsSource = SelectedService.RoundCustomOpeningSpecs;
            RoundCustomOpeningTypeColumn.ItemsSource = openingTypeList;
            RoundCustomOpeningOrientationColumn.ItemsSource = openingOrientationList;
            RoundCustomOpeningIncludeInsulationColumn.ItemsSource = OpeningIncludeInsulationList;

            // OVAL

            OvalStraightHorizontalOpeningTypeBox.ItemsSource = openingTypeList;
            // Oval straight openings bind the full rect-style set, including AddHeight, against
            // the oval horizontal spec.
            OvalStraightHorizontalOpeningTypeBox.SetBinding(ComboBox.SelectedValueProperty, new Binding("Type") { Source = SelectedService.OvalStraightHorizontalOpeningSpec });
            OvalStraightHorizontalOpeningAddWidthBox.SetBinding(TextBox.TextProperty, new Binding("AddWidth") { Source = SelectedService.OvalStraightHorizontalOpeningSpec });
            OvalStraightHorizontalOpeningAddHeightBox.SetBinding(TextBox.TextProperty, new Binding("AddHeight") { Source = SelectedService.OvalStraightHorizontalOpeningSpec });
            OvalStraightHorizontalOpeningSizeIncrementBox.SetBinding(TextBox.TextProperty, new Binding("SizeIncrement") { Source = SelectedService.OvalStraightHorizontalOpeningSpec });
            OvalStraightHorizontalOpeningIncludeInsulationBox.ItemsSource = OpeningIncludeInsulationList;
            OvalStraightHorizontalOpeningIncludeInsulationBox.SetBinding(ComboBox.SelectedValueProperty, new Binding("IncludeInsulation") { Source = SelectedService.OvalStraightHorizontalOpeningSpec });
            OvalStraightHorizontalOpeningAddLengthBox.SetBinding(TextBox.TextProperty, new Binding("AddLength") { Source = SelectedService.OvalStraightHorizontalOpeningSpec });
            OvalStraightHorizontalOpeningLengthIncrementBox.SetBinding(TextBox.TextProperty, new Binding("LengthIncrement") { Source = SelectedService.OvalStraightHorizontalOpeningSpec });
            OvalStraightHorizontalOpeningWidthOffsetBox.SetBinding(TextBox.TextProperty, new Binding("WidthOffset") { Source = SelectedService.OvalStraightHorizontalOpeningSpec });
            OvalStraightHorizontalOpeningHeightOffsetBox.SetBinding(TextBox.TextProperty, new Binding("HeightOffset") { Source = SelectedService.OvalStraightHorizontalOpeningSpec });
            OvalStraightHorizontalOpeningDataBox.SetBinding(TextBox.TextProperty, new Binding("Data") { Source = SelectedService.OvalStraightHorizontalOpeningSpec });

            // The oval vertical spec gets the same eleven bindings as the horizontal one, each
            // pointed at the vertical spec object.
            OvalStraightVerticalOpeningTypeBox.ItemsSource = openingTypeList;
            OvalStraightVerticalOpeningTypeBox.SetBinding(ComboBox.SelectedValueProperty, new Binding("Type") { Source = SelectedService.OvalStraightVerticalOpeningSpec });
            OvalStraightVerticalOpeningAddWidthBox.SetBinding(TextBox.TextProperty, new Binding("AddWidth") { Source = SelectedService.OvalStraightVerticalOpeningSpec });
            OvalStraightVerticalOpeningAddHeightBox.SetBinding(TextBox.TextProperty, new Binding("AddHeight") { Source = SelectedService.OvalStraightVerticalOpeningSpec });
            OvalStraightVerticalOpeningSizeIncrementBox.SetBinding(TextBox.TextProperty, new Binding("SizeIncrement") { Source = SelectedService.OvalStraightVerticalOpeningSpec });
            OvalStraightVerticalOpeningIncludeInsulationBox.ItemsSource = OpeningIncludeInsulationList;
            OvalStraightVerticalOpeningIncludeInsulationBox.SetBinding(ComboBox.SelectedValueProperty, new Binding("IncludeInsulation") { Source = SelectedService.OvalStraightVerticalOpeningSpec });
            OvalStraightVerticalOpeningAddLengthBox.SetBinding(TextBox.TextProperty, new Binding("AddLength") { Source = SelectedService.OvalStraightVerticalOpeningSpec });
            OvalStraightVerticalOpeningLengthIncrementBox.SetBinding(TextBox.TextProperty, new Binding("LengthIncrement") { Source = SelectedService.OvalStraightVerticalOpeningSpec });
            OvalStraightVerticalOpeningWidthOffsetBox.SetBinding(TextBox.TextProperty, new Binding("WidthOffset") { Source = SelectedService.OvalStraightVerticalOpeningSpec });
            OvalStraightVerticalOpeningHeightOffsetBox.SetBinding(TextBox.TextProperty, new Binding("HeightOffset") { Source = SelectedService.OvalStraightVerticalOpeningSpec });
            OvalStraightVerticalOpeningDataBox.SetBinding(TextBox.TextProperty, new Binding("Data") { Source = SelectedService.OvalStraightVerticalOpeningSpec });

            // Last of the three custom opening grids. Its rows come from the selected service, so
            // switching service and calling Bind again replaces them, unlike the window-held
            // custom tag grids.
            OvalCustomOpeningSpecDataGrid.ItemsSource = SelectedService.OvalCustomOpeningSpecs;
            OvalCustomOpeningTypeColumn.ItemsSource = openingTypeList;
            OvalCustomOpeningOrientationColumn.ItemsSource = openingOrientationList;
            OvalCustomOpeningIncludeInsulationColumn.ItemsSource = OpeningIncludeInsulationList;
        }
    }
}
