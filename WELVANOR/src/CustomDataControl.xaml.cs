/*
 * Re-raises preview key-down events from the box as CustomKeydownHandler, with this control as
 * sender.
 */
namespace WELVANOR;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

public partial class CustomDataControl : UserControl
{
	public event EventHandler<KeyEventArgs>? CustomKeydownHandler;

	public CustomDataControl()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Preview events arrive before the box handles the key.
	/// </summary>
	private void Box_PreviewKeyDown(object sender, KeyEventArgs e) => RaiseCustomKeyDown(e);

	protected virtual void RaiseCustomKeyDown(KeyEventArgs e)
	{
		this.CustomKeydownHandler?.Invoke(this, e);
	}
}
