/*
 * Shows a modal dialog whose two combo boxes edit the stored coordinate system and units settings.
 * The constructor builds the window, binds the boxes and then blocks in ShowDialog. Closing the
 * window saves the settings.
 */
namespace WELVANOR;

using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

public partial class PointSettingsWindow : UserControl
{
	public string CoordinateSystem
	{
		get => Properties.PointSettings.Default.CoordinateSystem;
		set => Properties.PointSettings.Default.CoordinateSystem = value;
	}

	public string Units
	{
		get => Properties.PointSettings.Default.Units;
		set => Properties.PointSettings.Default.Units = value;
	}

	private static List<string> CoordinateSystemOptions = new()
	{
		"INTERNAL ORIGIN",
		"PROJECT BASE POINT",
		"SURVEY POINT",
	};

	private static List<string> UnitOptions = new()
	{
		"FEET",
		"METERS",
	};

	private MELRALOR.UI.Window Window;
	
	public PointSettingsWindow()
	{
		InitializeComponent();
		
		Window = new(
			VMREVIT.ProductName,
			"POINT SETTINGS",
			this,
			true,
			true);
		
		// Item sources
		CoordinateSystemBox.ItemsSource = CoordinateSystemOptions;
		// The PropertyChanged trigger writes each new selection into the settings at once. The
		// initial selection comes from the stored value.
		CoordinateSystemBox.SetBinding(ComboBox.SelectedValueProperty, new Binding()
		{
			UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
			Source = this,
			Path = new("CoordinateSystem"),
		});
		UnitsBox.ItemsSource = UnitOptions;
		UnitsBox.SetBinding(ComboBox.SelectedValueProperty, new Binding()
		{
			UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
			Source = this,
			Path = new("Units"),
		});
		
		// Events
		Window.Closing += Window_Closing;
		
		// Focus
		OkButton.Focus();
		
		// Blocks until the dialog closes, so the bindings and the Closing handler must be attached
		// before this call.
		Window.ShowDialog();
	}

	private void Window_Closing(object? sender, CancelEventArgs e)
	{
		// Runs on every close, including from OkButton, so chosen values persist.
		Properties.PointSettings.Default.Save();
	}
	
	private void OkButton_Click(object sender, RoutedEventArgs e)
	{
		Window.Close();
	}
}
