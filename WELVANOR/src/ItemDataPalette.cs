/*
 * Edits the level and elevation of the current Revit selection from a palette, reading selection
 * state from the shared VMREVIT.ItemPropertiesPalette.SelectionMonitor. ChangeLevel either narrows
 * the selection by level or writes a new reference level onto fabrication parts. The elevation box
 * shows the selection's elevation, and pressing Return raises ChangeElevationEvent.
 * ChangeElevation parses the text and dispatches on the elevation type chosen in ElevationTypeBox.
 * Each setter runs in one transaction: it records coupled connectors, disconnects and moves
 * fabrication parts and then other connector-bearing elements vertically, regenerating after each
 * move, and finally couples and recouples before committing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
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
		#region EVENT HANDLERS
		/// <summary>
		/// The toggle mode picks one of three behaviours. Include and exclude only replace the
		/// selection and return without touching the model; any other mode reassigns the level
		/// inside a transaction.
		/// </summary>
		private void ChangeLevel()
		{
			var SelectedLevel = LevelBox.SelectedItem as LevelBoxItem;
			var SelectedParts = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;

			// Example: selected parts sit on L1, L1 and L2 and L1 is chosen, so the selection
			// becomes the two L1 parts.
			if (LevelBoxToggle.CurrentMode == MELRALOR.UI.ToggleModeButton.Mode.INCLUDE)
			{
				var ID = SelectedParts.Where(x => x.LevelId == SelectedLevel.Level.Id).Select(x => x.Id).ToList();
				SelectionManager.SetSelection(ID);
				return;
			}

			// Same filter inverted, so with the example above only the L2 part stays selected.
			if (LevelBoxToggle.CurrentMode == MELRALOR.UI.ToggleModeButton.Mode.EXCLUDE)
			{
				var ID = SelectedParts.Where(x => x.LevelId != SelectedLevel.Level.Id).Select(x => x.Id).ToList();
				SelectionManager.SetSelection(ID);
				return;
			}

			// Parts already on the chosen level are skipped, so only parts that actually change
			// are written in the "CHANGE LEVEL" transaction.
			using (VMTransaction transaction = new VMTransaction("CHANGE LEVEL"))
			{
				foreach (var fabricationPart in VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts)
				{
					if (fabricationPart.LevelId == SelectedLevel.Level.Id) continue;
					var parameter = fabricationPart.get_Parameter(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM);
					parameter.Set(SelectedLevel.Level.Id);
				}
				transaction.Commit();
			}
		}

		/// <summary>
		/// Three display states: blank when the monitor has no elevation, VARIES when the selection
		/// disagrees, otherwise the single value in document length units.
		/// </summary>
		private void UpdateElevationBox()
		{
			if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedElevation.Double == null)
			{
				ElevationBox.Text = "";
				return;
			}

			if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedElevation.Varies)
			{
				ElevationBox.Text = "VARIES";
				return;
			}

			// The true argument formats the value for editing, so the text shown here is the form
			// ChangeElevation parses back with UnitFormatUtils.TryParse.
			ElevationBox.Text = UnitFormatUtils.Format(VMREVIT.Document.GetUnits(), SpecTypeId.Length, VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedElevation.Double.Value, true, new FormatValueOptions());
		}

		/// <summary>
		/// The edit is only requested here through ChangeElevationEvent, because Revit accepts
		/// document changes from an API context and not from a WPF key handler.
		/// </summary>
		private void ElevationBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				ChangeElevationEvent.Raise();
			}
		}
		#endregion

		#region BOX EVENTS
		/// <summary>
		/// Asks the monitor to refresh so values it derives from the selection are recomputed after
		/// the type changes.
		/// </summary>
		private void ElevationTypeBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			VMREVIT.ItemPropertiesPalette.SelectionMonitor.Update();
		}
		#endregion

		#region CONTROL EVENTS
		/// <summary>
		/// Parsing uses the document's length units, so the box accepts text in the format
		/// UnitFormatUtils.Format produced, and Value ends up in internal units. If the text does
		/// not parse, nothing is moved and the selection is left alone.
		/// </summary>
		private void ChangeElevation()
		{
			double.TryParse(ElevationBox.Text, out double Value);
			if (UnitFormatUtils.TryParse(VMREVIT.Document.GetUnits(), SpecTypeId.Length, ElevationBox.Text, out Value))
			{
				// Dispatch compares the selected item's string form; a type matching none of these
				// moves nothing but still resets the selection below.
				var Type = ElevationTypeBox.SelectedItem.ToString();
				if (Type == "BOTTOM") SetBottomElevation(Value);
				if (Type == "TOP") SetTopElevation(Value);
				if (Type == "CENTER") SetCenterElevation(Value);
				if (Type == "LOWEST") SetLowestElevation(Value);
				if (Type == "HIGHEST") SetHighestElevation(Value);

				// After the moves, the selection is set to the monitor's selected part IDs joined
				// with VMMonitor.NewPartIDs. Union keeps each ID once.
				var UIDocument = new Autodesk.Revit.UI.UIDocument(VMREVIT.Document);
				var IDS = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedPartIDs.Union(VMMonitor.NewPartIDs).ToList();
				UIDocument.Selection.SetElementIds(IDS);
			}
		}

		/// <summary>
		/// Moves every selected element so its bottom sits at Value above its level. Example: Value
		/// 10 and GetBottom 8.5 give a difference of 1.5, and the translation becomes (0, 0, 1.5),
		/// since only Z differs between the two points.
		/// </summary>
		private void SetBottomElevation(double Value)
		{
			using (VMTransaction transaction = new VMTransaction("SET BOTTOM ELEVATION"))
			{
				var ParenPartCollection = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;
				// Coupled connectors are captured before anything is disconnected, so
				// ConnectionTracker.Recouple can restore them once every element has moved.
				Dictionary<Connector, Connector> ConnectionTracker = ParenPartCollection.GetCoupledConnectors();

				foreach (var ParentPart in ParenPartCollection)
				{
					// Parts that are no longer valid objects in the document are skipped.
					if (ParentPart.IsValidObject == false) continue;
					// The part is disconnected before its move, and it stays disconnected even
					// when the difference is zero; all connections are rebuilt at the end.
					ParentPart.DisconnectAllConnectors();
					double ElevationDifference = Value - ParentPart.GetBottom();
					if (ElevationDifference == 0) continue;

					XYZ NewConnectorLocation = new XYZ(ParentPart.Origin.X, ParentPart.Origin.Y, ParentPart.Origin.Z + ElevationDifference);
					XYZ Translation = NewConnectorLocation - ParentPart.Origin;
					ElementTransformUtils.MoveElement(VMREVIT.Document, ParentPart.Id, Translation);
					// Regenerating after each move keeps later GetBottom readings and connector
					// origins in step with the moved geometry.
					VMREVIT.Document.Regenerate();
				}

				// Second pass over all selected IDs for connector-bearing family instances and MEP
				// curves. A FabricationPart is neither type, so it falls through both checks here.
				var ElementIDCollection = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedIDs;
				foreach (var ElementID in ElementIDCollection)
				{
					var Element = VMREVIT.Document.GetElement(ElementID);

					if (Element is FamilyInstance)
					{
						FamilyInstance NonFabricationFamilyInstance = Element as FamilyInstance;
						if (NonFabricationFamilyInstance.MEPModel != null && NonFabricationFamilyInstance.MEPModel.ConnectorManager != null)
						{
							List<Connector> ConnectorCollection = NonFabricationFamilyInstance.MEPModel.ConnectorManager.Connectors.GetConnectors();

							if (ConnectorCollection.Count > 0)
							{
								// Each connected connector is cut from references owned by other
								// elements; references back to the same element are ignored. The
								// tracker stores only the first partner it sees for each
								// connector, and any later partners are disconnected without being
								// recorded.
								foreach (Connector connector in ConnectorCollection)
								{
									if (connector.IsConnected)
									{
										foreach (Connector reference in connector.AllRefs)
										{
											if (connector.Owner.Id != reference.Owner.Id)
											{
												if (!ConnectionTracker.ContainsKey(connector)) ConnectionTracker.Add(connector, reference);
												connector.DisconnectFrom(reference);
											}
										}
									}
								}

								// Only the first connector is measured, and its bottom elevation
								// stands for the whole element. A null elevation leaves the
								// element unmoved, and a zero difference skips to the next
								// element.
								Connector ConnectorForMeasurement = ConnectorCollection.First();
								double? GetConnectorElevation = ConnectorForMeasurement.GetBottomElevationFromLevel();
								if (GetConnectorElevation != null)
								{
									double ElevationDifference = Value - (double)GetConnectorElevation;
									if (ElevationDifference == 0) continue;
									XYZ NewConnectorLocation = new XYZ(ConnectorForMeasurement.Origin.X, ConnectorForMeasurement.Origin.Y, ConnectorForMeasurement.Origin.Z + ElevationDifference);
									XYZ Translation = NewConnectorLocation - ConnectorForMeasurement.Origin;
									ElementTransformUtils.MoveElement(VMREVIT.Document, NonFabricationFamilyInstance.Id, Translation);
									VMREVIT.Document.Regenerate();
								}
							}
						}
					}

					// MEP curves expose their ConnectorManager directly, so they follow the same
					// disconnect, measure and move steps without the MEPModel check.
					if (Element is MEPCurve)
					{
						MEPCurve MEPCurve = Element as MEPCurve;
						List<Connector> ConnectorCollection = MEPCurve.ConnectorManager.Connectors.GetConnectors();

						if (ConnectorCollection.Count > 0)
						{
							foreach (Connector connector in ConnectorCollection)
							{
								if (connector.IsConnected)
								{
									foreach (Connector reference in connector.AllRefs)
									{
										if (connector.Owner.Id != reference.Owner.Id)
										{
											if (!ConnectionTracker.ContainsKey(connector)) ConnectionTracker.Add(connector, reference);
											connector.DisconnectFrom(reference);
										}
									}
								}
							}

							Connector ConnectorForMeasurement = ConnectorCollection.First();
							double? GetConnectorElevation = ConnectorForMeasurement.GetBottomElevationFromLevel();
							if (GetConnectorElevation != null)
							{
								double ElevationDifference = Value - (double)GetConnectorElevation;
								if (ElevationDifference == 0) continue;
								XYZ NewConnectorLocation = new XYZ(ConnectorForMeasurement.Origin.X, ConnectorForMeasurement.Origin.Y, ConnectorForMeasurement.Origin.Z + ElevationDifference);
								XYZ Translation = NewConnectorLocation - ConnectorForMeasurement.Origin;
								ElementTransformUtils.MoveElement(VMREVIT.Document, MEPCurve.Id, Translation);
								VMREVIT.Document.Regenerate();
							}
						}
					}
				}

				// The order matters: geometry is regenerated, then the selected parts are coupled,
				// then recorded connections are restored, and only then is the transaction
				// committed.
				VMREVIT.Document.Regenerate();
				ParenPartCollection.Couple();
				ConnectionTracker.Recouple();
				transaction.Commit();
			}
		}

		/// <summary>
		/// Same steps as SetBottomElevation, but each element's top is aligned to Value. Example:
		/// GetTop 11.2 with Value 12 moves the part up 0.8.
		/// </summary>
		private void SetTopElevation(double Value)
		{
			using (VMTransaction transaction = new VMTransaction("SET TOP ELEVATION"))
			{
				var ParenPartCollection = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;
				Dictionary<Connector, Connector> ConnectionTracker = ParenPartCollection.GetCoupledConnectors();

				foreach (var ParentPart in ParenPartCollection)
				{
					if (ParentPart.IsValidObject == false) continue;
					ParentPart.DisconnectAllConnectors();
					double ElevationDifference = Value - ParentPart.GetTop();
					if (ElevationDifference == 0) continue;

					XYZ NewConnectorLocation = new XYZ(ParentPart.Origin.X, ParentPart.Origin.Y, ParentPart.Origin.Z + ElevationDifference);
					XYZ Translation = NewConnectorLocation - ParentPart.Origin;
					ElementTransformUtils.MoveElement(VMREVIT.Document, ParentPart.Id, Translation);
					VMREVIT.Document.Regenerate();
				}

				var ElementIDCollection = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedIDs;
				foreach (var ElementID in ElementIDCollection)
				{
					var Element = VMREVIT.Document.GetElement(ElementID);

					if (Element is FamilyInstance)
					{
						FamilyInstance NonFabricationFamilyInstance = Element as FamilyInstance;
						if (NonFabricationFamilyInstance.MEPModel != null && NonFabricationFamilyInstance.MEPModel.ConnectorManager != null)
						{
							List<Connector> ConnectorCollection = NonFabricationFamilyInstance.MEPModel.ConnectorManager.Connectors.GetConnectors();

							if (ConnectorCollection.Count > 0)
							{
								foreach (Connector connector in ConnectorCollection)
								{
									if (connector.IsConnected)
									{
										foreach (Connector reference in connector.AllRefs)
										{
											if (connector.Owner.Id != reference.Owner.Id)
											{
												if (!ConnectionTracker.ContainsKey(connector)) ConnectionTracker.Add(connector, reference);
												connector.DisconnectFrom(reference);
											}
										}
									}
								}

								Connector ConnectorForMeasurement = ConnectorCollection.First();
								// The top elevation of the first connector is the reference for
								// non-fabrication elements.
								double? GetConnectorElevation = ConnectorForMeasurement.GetTopElevationFromLevel();
								if (GetConnectorElevation != null)
								{
									double ElevationDifference = Value - (double)GetConnectorElevation;
									if (ElevationDifference == 0) continue;
									XYZ NewConnectorLocation = new XYZ(ConnectorForMeasurement.Origin.X, ConnectorForMeasurement.Origin.Y, ConnectorForMeasurement.Origin.Z + ElevationDifference);
									XYZ Translation = NewConnectorLocation - ConnectorForMeasurement.Origin;
									ElementTransformUtils.MoveElement(VMREVIT.Document, NonFabricationFamilyInstance.Id, Translation);
									VMREVIT.Document.Regenerate();
								}
							}
						}
					}

					if (Element is MEPCurve)
					{
						MEPCurve MEPCurve = Element as MEPCurve;
						List<Connector> ConnectorCollection = MEPCurve.ConnectorManager.Connectors.GetConnectors();

						if (ConnectorCollection.Count > 0)
						{
							foreach (Connector connector in ConnectorCollection)
							{
								if (connector.IsConnected)
								{
									foreach (Connector reference in connector.AllRefs)
									{
										if (connector.Owner.Id != reference.Owner.Id)
										{
											if (!ConnectionTracker.ContainsKey(connector)) ConnectionTracker.Add(connector, reference);
											connector.DisconnectFrom(reference);
										}
									}
								}
							}

							Connector ConnectorForMeasurement = ConnectorCollection.First();
							double? GetConnectorElevation = ConnectorForMeasurement.GetTopElevationFromLevel();
							if (GetConnectorElevation != null)
							{
								double ElevationDifference = Value - (double)GetConnectorElevation;
								if (ElevationDifference == 0) continue;
								XYZ NewConnectorLocation = new XYZ(ConnectorForMeasurement.Origin.X, ConnectorForMeasurement.Origin.Y, ConnectorForMeasurement.Origin.Z + ElevationDifference);
								XYZ Translation = NewConnectorLocation - ConnectorForMeasurement.Origin;
								ElementTransformUtils.MoveElement(VMREVIT.Document, MEPCurve.Id, Translation);
								VMREVIT.Document.Regenerate();
							}
						}
					}
				}

				VMREVIT.Document.Regenerate();
				ParenPartCollection.Couple();
				ConnectionTracker.Recouple();
				transaction.Commit();
			}
		}

		/// <summary>
		/// Same steps as SetBottomElevation, but the centre is aligned to Value.
		/// </summary>
		private void SetCenterElevation(double Value)
		{
			using (VMTransaction transaction = new VMTransaction("SET CENTER ELEVATION"))
			{
				var ParenPartCollection = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;
				Dictionary<Connector, Connector> ConnectionTracker = ParenPartCollection.GetCoupledConnectors();

				foreach (var ParentPart in ParenPartCollection)
				{
					if (ParentPart.IsValidObject == false) continue;
					ParentPart.DisconnectAllConnectors();
					// The part's LevelOffset is the reference. Example: Value 12 and LevelOffset 9
					// move the part up 3.
					double ElevationDifference = Value - ParentPart.LevelOffset;
					if (ElevationDifference == 0) continue;

					XYZ NewConnectorLocation = new XYZ(ParentPart.Origin.X, ParentPart.Origin.Y, ParentPart.Origin.Z + ElevationDifference);
					XYZ Translation = NewConnectorLocation - ParentPart.Origin;
					ElementTransformUtils.MoveElement(VMREVIT.Document, ParentPart.Id, Translation);
					VMREVIT.Document.Regenerate();
				}

				var ElementIDCollection = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedIDs;
				foreach (var ElementID in ElementIDCollection)
				{
					var Element = VMREVIT.Document.GetElement(ElementID);

					if (Element is FamilyInstance)
					{
						FamilyInstance NonFabricationFamilyInstance = Element as FamilyInstance;
						if (NonFabricationFamilyInstance.MEPModel != null && NonFabricationFamilyInstance.MEPModel.ConnectorManager != null)
						{
							List<Connector> ConnectorCollection = NonFabricationFamilyInstance.MEPModel.ConnectorManager.Connectors.GetConnectors();

							if (ConnectorCollection.Count > 0)
							{
								foreach (Connector connector in ConnectorCollection)
								{
									if (connector.IsConnected)
									{
										foreach (Connector reference in connector.AllRefs)
										{
											if (connector.Owner.Id != reference.Owner.Id)
											{
												if (!ConnectionTracker.ContainsKey(connector)) ConnectionTracker.Add(connector, reference);
												connector.DisconnectFrom(reference);
											}
										}
									}
								}

								Connector ConnectorForMeasurement = ConnectorCollection.First();
								// For non-fabrication elements, the first connector's elevation
								// from its level is the reference.
								double? GetConnectorElevation = ConnectorForMeasurement.GetElevationFromLevel();
								if (GetConnectorElevation != null)
								{
									double ElevationDifference = Value - (double)GetConnectorElevation;
									if (ElevationDifference == 0) continue;
									XYZ NewConnectorLocation = new XYZ(ConnectorForMeasurement.Origin.X, ConnectorForMeasurement.Origin.Y, ConnectorForMeasurement.Origin.Z + ElevationDifference);
									XYZ Translation = NewConnectorLocation - ConnectorForMeasurement.Origin;
									ElementTransformUtils.MoveElement(VMREVIT.Document, NonFabricationFamilyInstance.Id, Translation);
									VMREVIT.Document.Regenerate();
								}
							}
						}
					}

					if (Element is MEPCurve)
					{
						MEPCurve MEPCurve = Element as MEPCurve;
						List<Connector> ConnectorCollection = MEPCurve.ConnectorManager.Connectors.GetConnectors();

						if (ConnectorCollection.Count > 0)
						{
							foreach (Connector connector in ConnectorCollection)
							{
								if (connector.IsConnected)
								{
									foreach (Connector reference in connector.AllRefs)
									{
										if (connector.Owner.Id != reference.Owner.Id)
										{
											if (!ConnectionTracker.ContainsKey(connector)) ConnectionTracker.Add(connector, reference);
											connector.DisconnectFrom(reference);
										}
									}
								}
							}

							Connector ConnectorForMeasurement = ConnectorCollection.First();
							double? GetConnectorElevation = ConnectorForMeasurement.GetElevationFromLevel();
							if (GetConnectorElevation != null)
							{
								double ElevationDifference = Value - (double)GetConnectorElevation;
								if (ElevationDifference == 0) continue;
								XYZ NewConnectorLocation = new XYZ(ConnectorForMeasurement.Origin.X, ConnectorForMeasurement.Origin.Y, ConnectorForMeasurement.Origin.Z + ElevationDifference);
								XYZ Translation = NewConnectorLocation - ConnectorForMeasurement.Origin;
								ElementTransformUtils.MoveElement(VMREVIT.Document, MEPCurve.Id, Translation);
								VMREVIT.Document.Regenerate();
							}
						}
					}
				}

				VMREVIT.Document.Regenerate();
				ParenPartCollection.Couple();
				ConnectionTracker.Recouple();
				transaction.Commit();
			}
		}

		/// <summary>
		/// Moves the whole selection by a single offset so the lowest bottom among non-coupling
		/// parts lands at Value, keeping the relative heights. Example: bottoms 8, 7.5 and 9 with
		/// Value 10 give a difference of 2.5, applied to every element.
		/// </summary>
		private void SetLowestElevation(double Value)
		{
			var SelectedParts = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;
			// CoupledParts holds the selected parts whose IsCoupling() is false; couplings are
			// left out of the search for the lowest bottom.
			var CoupledParts = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.Where(x => !x.IsCoupling())
				.ToList();

			var FirstPart = CoupledParts.FirstOrDefault();
			// If every selected part is a coupling, the method returns before opening a
			// transaction and nothing moves.
			if (FirstPart == null) return;

			// The search starts from the first candidate and replaces it only on a strictly lower
			// bottom, so on a tie the earlier part is kept.
			var LowestPartKeyPair = new KeyValuePair<FabricationPart, double>(FirstPart, FirstPart.GetBottom());
			// Connections are recorded before the transaction opens and before any part is
			// disconnected.
			Dictionary<Connector, Connector> ConnectionTracker = SelectedParts.GetCoupledConnectors();

			foreach (var Part in CoupledParts)
			{
				double PartBottom = Part.GetBottom();
				if (PartBottom < LowestPartKeyPair.Value)
				{
					LowestPartKeyPair = new KeyValuePair<FabricationPart, double>(Part, PartBottom);
				}
			}

			using (VMTransaction transaction = new VMTransaction("SET LOWEST ELEVATION"))
			{
				double ElevationDifference = Value - LowestPartKeyPair.Value;
				// A zero difference skips every move, but the selection is still coupled, recouple
				// runs, and the transaction is committed.
				if (ElevationDifference != 0)
				{
					// All selected parts move, couplings included, each by the same difference
					// rather than by its own measurement.
					foreach (var ParentPart in SelectedParts)
					{
						if (ParentPart.IsValidObject == false) continue;
						ParentPart.DisconnectAllConnectors();

						XYZ NewConnectorLocation = new XYZ(ParentPart.Origin.X, ParentPart.Origin.Y, ParentPart.Origin.Z + ElevationDifference);
						XYZ Translation = NewConnectorLocation - ParentPart.Origin;
						ElementTransformUtils.MoveElement(VMREVIT.Document, ParentPart.Id, Translation);
						VMREVIT.Document.Regenerate();
					}

					var ElementIDCollection = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedIDs;
					foreach (var ElementID in ElementIDCollection)
					{
						var Element = VMREVIT.Document.GetElement(ElementID);

						if (Element is FamilyInstance)
						{
							FamilyInstance NonFabricationFamilyInstance = Element as FamilyInstance;
							if (NonFabricationFamilyInstance.MEPModel != null && NonFabricationFamilyInstance.MEPModel.ConnectorManager != null)
							{
								List<Connector> ConnectorCollection = NonFabricationFamilyInstance.MEPModel.ConnectorManager.Connectors.GetConnectors();

								if (ConnectorCollection.Count > 0)
								{
									foreach (Connector connector in ConnectorCollection)
									{
										if (connector.IsConnected)
										{
											foreach (Connector reference in connector.AllRefs)
											{
												if (connector.Owner.Id != reference.Owner.Id)
												{
													if (!ConnectionTracker.ContainsKey(connector)) ConnectionTracker.Add(connector, reference);
													connector.DisconnectFrom(reference);
												}
											}
										}
									}

									// No elevation is measured here. The first connector only
									// supplies an origin, so the translation is (0, 0, difference)
									// for every element.
									Connector ConnectorForMeasurement = ConnectorCollection.First();

									XYZ NewConnectorLocation = new XYZ(ConnectorForMeasurement.Origin.X, ConnectorForMeasurement.Origin.Y, ConnectorForMeasurement.Origin.Z + ElevationDifference);
									XYZ Translation = NewConnectorLocation - ConnectorForMeasurement.Origin;
									ElementTransformUtils.MoveElement(VMREVIT.Document, NonFabricationFamilyInstance.Id, Translation);
									VMREVIT.Document.Regenerate();
								}
							}
						}

						if (Element is MEPCurve)
						{
							MEPCurve MEPCurve = Element as MEPCurve;
							List<Connector> ConnectorCollection = MEPCurve.ConnectorManager.Connectors.GetConnectors();

							if (ConnectorCollection.Count > 0)
							{
								foreach (Connector connector in ConnectorCollection)
								{
									if (connector.IsConnected)
									{
										foreach (Connector reference in connector.AllRefs)
										{
											if (connector.Owner.Id != reference.Owner.Id)
											{
												if (!ConnectionTracker.ContainsKey(connector)) ConnectionTracker.Add(connector, reference);
												connector.DisconnectFrom(reference);
											}
										}
									}
								}

								Connector ConnectorForMeasurement = ConnectorCollection.First();

								XYZ NewConnectorLocation = new XYZ(ConnectorForMeasurement.Origin.X, ConnectorForMeasurement.Origin.Y, ConnectorForMeasurement.Origin.Z + ElevationDifference);
								XYZ Translation = NewConnectorLocation - ConnectorForMeasurement.Origin;
								ElementTransformUtils.MoveElement(VMREVIT.Document, MEPCurve.Id, Translation);
								VMREVIT.Document.Regenerate();
							}
						}
					}
				}

				// Same closing order as the other setters: regenerate, couple the selected parts,
				// restore recorded connections, then commit.
				VMREVIT.Document.Regenerate();
				SelectedParts.Couple();
				ConnectionTracker.Recouple();
				transaction.Commit();
			}
		}
		
		#endregion
	}
}
