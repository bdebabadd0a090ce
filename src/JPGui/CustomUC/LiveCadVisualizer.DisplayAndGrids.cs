/*
 * Handles mouse release on the CAD display, keeps the display viewboxes, pen widths and reference
 * designator label lists in step with the current zoom and pan, and rotates components from the
 * context menu. Screen points become map coordinates through _coorSys (RefPoint, MoveRatio,
 * OffsetX/OffsetY) and _coorSysReferencePt, with Y flipped for the Cartesian hit tests against
 * board and component bounds. Selection lives in parallel stores that the handlers update
 * together: display geometries, board models, the grid's SelectedItems, tree view items and the
 * info panel's DataContext. The _dragSelect flag, together with the tree and search flags, stops
 * the grid's SelectionChanged handler from rebuilding those stores while another path is writing
 * them. The rotate handlers pick components by part number, shape, selection or the whole panel,
 * and pass each orientation through _Rotate.
 */
using JPBusinessLayerM;
using JPBusinessLayerM.Core;
using JPBusinessLayerM.Plx;
using Microsoft.Win32;
using PluginContracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace JPGui.CustomUC
{
	public partial class LiveCadVisualizer : UserControl, IComponentConnector, IStyleConnector
	{
		private void OnMouseLeftButtonUp_displayRectangle(object sender, MouseButtonEventArgs e)
		{
			// The cursor is rebuilt from the embedded resource bytes on every release, which
			// restores the default display cursor after a drag or pan.
			MemoryStream stream = new MemoryStream(global::JPGui.Properties.Resources.Mouse_Cursor);
			this.displayRectangle.Cursor = new Cursor(stream);
			Point position = e.GetPosition(this.displayRectangle);
			// Maps the screen point into map units and then scales it by CameraResolution. For
			// example, with OffsetX 10, RefPoint.X 100, MoveRatio 2 and a reference X of 5, a
			// mouse X of 150 gives 10 + 50 * 2 + 5 = 115 before scaling.
			position.X = this._coorSys.OffsetX + (position.X - this._coorSys.RefPoint.X) * this._coorSys.MoveRatio + this._coorSysReferencePt.X;
			position.X *= CameraResolution;
			// Y is subtracted from the reference Y so that it grows upward, which matches the Top
			// >= Y >= Bottom test in _IsPointInRect.
			position.Y = this._coorSysReferencePt.Y - (this._coorSys.OffsetY + (position.Y - this._coorSys.RefPoint.Y) * this._coorSys.MoveRatio);
			position.Y *= CameraResolution;
			switch (this._mode)
			{
			case LiveCadVisualizer.MODE.Select:
			{
				// Every release in Select mode resets the tree view selection before the click or
				// drag path rebuilds it.
				this.tvSelectedItems = new Dictionary<TreeViewItem, string>();
				ClearTreeViewSelection(this.CadTreeView);
				// No region, more than one region, or a region no larger than 5 by 5 in both
				// dimensions counts as a click; only a single larger region is treated as a drag
				// selection.
				if (this._selectRegion.Count != 1 || (this._selectRegion[0].Bounds.Width <= 5.0 && this._selectRegion[0].Bounds.Height <= 5.0))
				{
					// With no boards there is nothing to hit, so the earlier display and grid
					// selection stays as it is.
					if (this._plxFile.Panel.Boards == null)
					{
						return;
					}
					bool isBoardHit = false;
					// The board loop does not stop at the first hit, so every board that contains
					// the point gets processed, for example where boards overlap.
					for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
					{
						PlxBoardViewModel plxBoardViewModel = this._plxFile.Panel.Boards[i];
						if (this._IsPointInRect(position, plxBoardViewModel.BoardBound))
						{
							int count = this._plxFile.Panel.Boards[i].Components.Count;
							bool isComponentHit = false;
							// Only the first component on the board whose bound contains the point
							// is taken, because the loop breaks after a hit.
							for (int j = 0; j < count; j++)
							{
								PlxComponentViewModel plxComponentViewModel = this._plxFile.Panel.Boards[i].Components[j];
								if (this._IsPointInRect(position, plxComponentViewModel.ComponentBound))
								{
									// A component hit always drops any board selection, so boards
									// and components are never selected at the same time through
									// this path.
									this._selectedDisplayBoards.Clear();
									this._selectedBoards.Clear();
									// With Shift or Control held, the click toggles the component
									// in or out of the selection and leaves the other selected
									// components alone.
									if (Keyboard.Modifiers == ModifierKeys.Shift || Keyboard.Modifiers == ModifierKeys.Control)
									{
										if (this._selectedDisplayComponents.Contains(plxComponentViewModel.DisplayGeometry))
										{
											this._selectedDisplayComponents.Remove(plxComponentViewModel.DisplayGeometry);
											this.DataGrid_PlxComponents.SelectedItems.Remove(plxComponentViewModel);
											this.StackPanel_ComponentInformation.DataContext = null;
										}
										else
										{
											this._selectedDisplayComponents.Add(plxComponentViewModel.DisplayGeometry);
											this.DataGrid_PlxComponents.SelectedItems.Add(plxComponentViewModel);
										}
									}
									else if (this._selectedDisplayComponents.Contains(plxComponentViewModel.DisplayGeometry))
									{
										this._selectedDisplayComponents.Remove(plxComponentViewModel.DisplayGeometry);
										this.DataGrid_PlxComponents.SelectedItems.Remove(plxComponentViewModel);
										if (this.DataGrid_PlxComponents.SelectedItems.Count > 0)
										{
											this.StackPanel_ComponentInformation.DataContext = this.DataGrid_PlxComponents.SelectedItems[this.DataGrid_PlxComponents.SelectedItems.Count - 1];
										}
										else
										{
											this.StackPanel_ComponentInformation.DataContext = null;
										}
									}
									else
									{
										// A plain click on an unselected component replaces the
										// whole selection with that one component.
										this._selectedDisplayComponents.Clear();
										this.DataGrid_PlxComponents.SelectedItems.Clear();
										this._selectedDisplayComponents.Add(plxComponentViewModel.DisplayGeometry);
										this.DataGrid_PlxComponents.SelectedItems.Add(plxComponentViewModel);
									}
									isComponentHit = true;
									break;
								}
							}
							// A click inside a board but on no component clears every component
							// selection and then applies the same toggle or replace rules to the
							// board.
							if (!isComponentHit)
							{
								this._selectedDisplayComponents.Clear();
								this.DataGrid_PlxComponents.SelectedItems.Clear();
								ClearTreeViewSelection(this.CadTreeView);
								this.TreeViewSelectedItems = new List<PlxComponentViewModel>();
								this.StackPanel_ComponentInformation.DataContext = null;
								if (Keyboard.Modifiers == ModifierKeys.Shift || Keyboard.Modifiers == ModifierKeys.Control)
								{
									if (this._selectedDisplayBoards.Contains(plxBoardViewModel.DisplayGeometry))
									{
										this._selectedDisplayBoards.Remove(plxBoardViewModel.DisplayGeometry);
										this._selectedBoards.Remove(plxBoardViewModel);
									}
									else
									{
										this._selectedDisplayBoards.Add(plxBoardViewModel.DisplayGeometry);
										this._selectedBoards.Add(plxBoardViewModel);
									}
								}
								else if (this._selectedDisplayBoards.Contains(plxBoardViewModel.DisplayGeometry))
								{
									this._selectedDisplayBoards.Remove(plxBoardViewModel.DisplayGeometry);
									this._selectedBoards.Remove(plxBoardViewModel);
								}
								else
								{
									this._selectedDisplayBoards.Clear();
									this._selectedDisplayBoards.Add(plxBoardViewModel.DisplayGeometry);
									this._selectedBoards.Clear();
									this._selectedBoards.Add(plxBoardViewModel);
								}
							}
							isBoardHit = true;
						}
					}
					if (isBoardHit)
					{
						return;
					}
					// Clicking outside every board clears all selection stores and the info panel.
					this._selectedDisplayBoards.Clear();
					this._selectedDisplayComponents.Clear();
					this.DataGrid_PlxComponents.SelectedItems.Clear();
					this._selectedBoards.Clear();
					ClearTreeViewSelection(this.CadTreeView);
					this.TreeViewSelectedItems = new List<PlxComponentViewModel>();
					this.StackPanel_ComponentInformation.DataContext = null;
					return;
				}
				// The drag region's pixel bounds are shifted by the reference point and divided by
				// PixelPerMicron. The Y values are flipped, so top ends up larger than bottom, and
				// the int casts truncate toward zero.
				double left = (this._selectRegion[0].Bounds.Left + this._coorSysReferencePt.X) / (double)PixelPerMicron;
				double right = (this._selectRegion[0].Bounds.Right + this._coorSysReferencePt.X) / (double)PixelPerMicron;
				double top = (this._coorSysReferencePt.Y - this._selectRegion[0].Bounds.Top) / (double)PixelPerMicron;
				double bottom = (this._coorSysReferencePt.Y - this._selectRegion[0].Bounds.Bottom) / (double)PixelPerMicron;
				CartesianRect rect = new CartesianRect((int)left, (int)top, (int)right, (int)bottom);
				// Raising _dragSelect makes DataGrid_PlxComponents_SelectionChanged ignore the
				// grid changes made below, so this loop alone decides the selection.
				this._dragSelect = true;
				this._selectedBoards.Clear();
				this._selectedDisplayBoards.Clear();
				// Only Shift adds the drag result to the current selection; Control or no key
				// starts a new component selection.
				if (Keyboard.Modifiers != ModifierKeys.Shift)
				{
					this._selectedDisplayComponents.Clear();
					this.DataGrid_PlxComponents.SelectedItems.Clear();
					this.TreeViewSelectedItems = new List<PlxComponentViewModel>();
				}
				foreach (PlxComponentViewModel component in this._allComponents)
				{
					// Each component is tested by its X/Y position rather than its bound, so a
					// component counts as inside when its position falls within the region even if
					// its outline crosses the edge. The info panel ends on the last match.
					if (this._IsPointInRect(new Point((double)component.X, (double)component.Y), rect))
					{
						this._selectedDisplayComponents.Add(component.DisplayGeometry);
						this.DataGrid_PlxComponents.SelectedItems.Add(component);
						this.TreeViewSelectedItems.Add(component);
						this.StackPanel_ComponentInformation.DataContext = component;
					}
				}
				if (this.DataGrid_PlxComponents.SelectedItems.Count > 0)
				{
					// The tree view is synced only when something was selected; otherwise the info
					// panel is cleared.
					this.SetTreeViewSelectedItem(this.TreeViewSelectedItems);
				}
				if (this.DataGrid_PlxComponents.SelectedItems.Count <= 0)
				{
					this.StackPanel_ComponentInformation.DataContext = null;
				}
				this._dragSelect = false;
				return;
			}
			case LiveCadVisualizer.MODE.Pan:
				// Releasing after a pan recomputes which reference designator labels fall inside
				// the moved view.
				this._ReloadRefDesTextDisplay();
				return;
			default:
				// In other modes, a fiducial target is placed at the last recorded mouse point,
				// converted with the same offsets and rounded to three decimal places, so 12.34567
				// becomes 12.346.
				if (this._isFiducial)
				{
					double targetX = this._coorSys.OffsetX + (this._prevMouse.X - this._coorSys.RefPoint.X) * this._coorSys.MoveRatio + this._coorSysReferencePt.X;
					targetX = Math.Round(targetX, 3);
					double targetY = this._coorSysReferencePt.Y + (this._coorSys.OffsetY + (this._prevMouse.Y - this._coorSys.RefPoint.Y) * this._coorSys.MoveRatio);
					targetY = Math.Round(targetY, 3);
					this._DrawTarget(new Point(targetX, targetY), true);
				}
				return;
			}
		}

		/// <summary>
		/// Sets the tuning image viewbox and the component drawing viewbox from the current
		/// coordinate system. Both have the same size, and only the image is shifted by _curOffset.
		/// </summary>
		private void _InvalidateDisplayImages()
		{
			if (this._plxFile == null)
			{
				return;
			}
			Point point = default(Point);
			// A zero _curOffset means no shift. Any other value is scaled back by
			// CameraResolution, inverted through MoveRatio to a screen point, and then mapped
			// forward again with _ConvertToMapCoordinate.
			if (this._curOffset.X == 0.0 && this._curOffset.Y == 0.0)
			{
				point.X = 0.0;
				point.Y = 0.0;
			}
			else
			{
				point.X = (this._curOffset.X / CameraResolution - this._coorSys.OffsetX - this._coorSysReferencePt.X) / this._coorSys.MoveRatio + this._coorSys.RefPoint.X;
				point.Y = (-(this._curOffset.Y / CameraResolution) + this._coorSysReferencePt.Y - this._coorSys.OffsetY) / this._coorSys.MoveRatio + this._coorSys.RefPoint.Y;
				this._ConvertToMapCoordinate(ref point);
				point.X += this._coorSysReferencePt.X;
				point.Y -= this._coorSysReferencePt.Y;
			}
			// A NaN from the back-conversion, such as 0 divided by a MoveRatio of 0, becomes a
			// zero shift instead of producing an invalid viewbox.
			this.ImageTuning.Viewbox = new Rect(this._coorSys.OffsetX + (double.IsNaN(point.X) ? 0.0 : point.X), this._coorSys.OffsetY + (double.IsNaN(point.Y) ? 0.0 : point.Y), this._coorSys.CurWidth, this._coorSys.CurHeight);
			this.ComponentDrawingBrush.Viewbox = new Rect(this._coorSys.OffsetX, this._coorSys.OffsetY, this._coorSys.CurWidth, this._coorSys.CurHeight);
		}

		/// <summary>
		/// Rebuilds the reference designator and orientation label lists for the components whose
		/// centers lie inside the visible map area.
		/// </summary>
		private void _ReloadRefDesTextDisplay()
		{
			this._displayedComponentOrientations.Clear();
			this._displayedComponentRefdes.Clear();
			// Labels are filled only when Magnify is below 0.4 and component geometry exists; at
			// any other zoom both lists stay empty.
			if (this._coorSys.Magnify < 0.4 && this.ComponentGeometryDrawing.Geometry != null)
			{
				GeometryGroup geometryGroup = (GeometryGroup)this.ComponentGeometryDrawing.Geometry;
				// The visible area in map units is the view window converted the same way as in
				// _ConvertToMapCoordinate: its origin is the offset minus the scaled RefPoint, and
				// its size is the window size times MoveRatio.
				Rect rect = new Rect(this._coorSys.OffsetX - this._coorSys.RefPoint.X * this._coorSys.MoveRatio, this._coorSys.OffsetY - this._coorSys.RefPoint.Y * this._coorSys.MoveRatio, this._coorSys.ViewWindowActualWidth * this._coorSys.MoveRatio, this._coorSys.ViewWindowActualHeight * this._coorSys.MoveRatio);
				int count = geometryGroup.Children.Count;
				for (int i = 0; i < count; i++)
				{
					// Each child must be a RectangleGeometry, or the cast throws. Child index i
					// must line up with index i of both cached label lists.
					RectangleGeometry rectangleGeometry = (RectangleGeometry)geometryGroup.Children[i];
					double centerX = rectangleGeometry.Rect.X + rectangleGeometry.Rect.Width / 2.0;
					double centerY = rectangleGeometry.Rect.Y + rectangleGeometry.Rect.Height / 2.0;
					// The comparisons are strict, so a component whose center lies exactly on the
					// view edge gets no label.
					if (centerX > rect.Left && centerX < rect.Right && centerY > rect.Top && centerY < rect.Bottom)
					{
						this._displayedComponentOrientations.Add(this._allCacheComponentOrientations[i]);
						this._displayedComponentRefdes.Add(this._allCacheComponentRefdes[i]);
					}
				}
			}
		}

		/// <summary>
		/// Gives every drawing pen a thickness of MoveRatio, which is the number of map units per
		/// screen pixel in _ConvertToMapCoordinate. Stroke width therefore follows the zoom level.
		/// </summary>
		private void _InvalidatePenThickness()
		{
			// Each pen is cloned first because an assigned pen may be frozen, and a frozen
			// Freezable cannot be modified, while a clone is a modifiable copy.
			Pen componentPen = this.ComponentGeometryDrawing.Pen.Clone();
			Pen globalFiducialPen = this.GlobalFiducialGeometryDrawingPen.Clone();
			Pen localFiducialPen = this.LocalFiducialGeometryDrawingPen.Clone();
			Pen boardPen = this.BoardGeometryDrawingPen.Clone();
			Pen panelPen = this.PanelGeometryDrawingPen.Clone();
			Pen sideTapePen = this.SideTapeGeometryDrawingPen.Clone();
			Pen originPen = this.OriginGeometryDrawingPen.Clone();
			Pen rullerPen = this.RullerGeometryDrawingPen.Clone();
			Pen arrowPen = this.ArrowGeometryDrawingPen.Clone();
			Pen arrowTextPen = this.ArrowTextGeometryDrawingPen.Clone();
			Pen selectedComponentPen = this.SelectedComponentGeometryDrawingPen.Clone();
			Pen selectRegionPen = this.SelectRegionGeometryDrawingPen.Clone();
			Pen targetPen = this.TargetGeometryDrawingPen.Clone();
			Pen skipComponentPen = this.SkipComponentGeometryDrawingPen.Clone();
			componentPen.Thickness = this._coorSys.MoveRatio;
			globalFiducialPen.Thickness = this._coorSys.MoveRatio;
			localFiducialPen.Thickness = this._coorSys.MoveRatio;
			boardPen.Thickness = this._coorSys.MoveRatio;
			panelPen.Thickness = this._coorSys.MoveRatio;
			originPen.Thickness = this._coorSys.MoveRatio;
			rullerPen.Thickness = this._coorSys.MoveRatio;
			arrowPen.Thickness = this._coorSys.MoveRatio;
			arrowTextPen.Thickness = this._coorSys.MoveRatio;
			selectedComponentPen.Thickness = this._coorSys.MoveRatio;
			selectRegionPen.Thickness = this._coorSys.MoveRatio;
			targetPen.Thickness = this._coorSys.MoveRatio;
			skipComponentPen.Thickness = this._coorSys.MoveRatio;
			this.ComponentGeometryDrawing.Pen = componentPen;
			this.GlobalFiducialGeometryDrawing.Pen = globalFiducialPen;
			this.LocalFiducialGeometryDrawing.Pen = localFiducialPen;
			this.BoardGeometryDrawing.Pen = boardPen;
			this.PanelGeometryDrawing.Pen = panelPen;
			this.SideTapeGeometryDrawing.Pen = sideTapePen;
			this.OriginGeometryDrawing.Pen = originPen;
			this.RullerGeometryDrawing.Pen = rullerPen;
			this.ArrowGeometryDrawing.Pen = arrowPen;
			this.ArrowTextGeometryDrawing.Pen = arrowTextPen;
			this.SelectedComponentGeometryDrawing.Pen = selectedComponentPen;
			this.SelectRegionGeometryDrawing.Pen = selectRegionPen;
			this.TargetGeometryDrawing.Pen = targetPen;
			this.SkipComponentGeometryDrawing.Pen = skipComponentPen;
			// Freezing the newly assigned pens makes them read-only, which lets WPF render them
			// without tracking changes. The next call clones them again instead of editing them.
			this.ComponentGeometryDrawing.Pen.Freeze();
			this.GlobalFiducialGeometryDrawing.Pen.Freeze();
			this.LocalFiducialGeometryDrawing.Pen.Freeze();
			this.BoardGeometryDrawing.Pen.Freeze();
			this.PanelGeometryDrawing.Pen.Freeze();
			this.SideTapeGeometryDrawing.Pen.Freeze();
			this.OriginGeometryDrawing.Pen.Freeze();
			this.RullerGeometryDrawing.Pen.Freeze();
			this.ArrowGeometryDrawing.Pen.Freeze();
			this.ArrowTextGeometryDrawing.Pen.Freeze();
			this.SelectedComponentGeometryDrawing.Pen.Freeze();
			this.SelectRegionGeometryDrawing.Pen.Freeze();
			this.TargetGeometryDrawing.Pen.Freeze();
		}

		/// <summary>
		/// Converts a screen point to map units in place: it subtracts RefPoint, scales by
		/// MoveRatio and adds the offsets. For example, RefPoint (100,50), MoveRatio 2 and offset
		/// (10,20) turn (150,60) into (110,40).
		/// </summary>
		private void _ConvertToMapCoordinate(ref Point mousePosition)
		{
			mousePosition.X -= this._coorSys.RefPoint.X;
			mousePosition.Y -= this._coorSys.RefPoint.Y;
			mousePosition.X *= this._coorSys.MoveRatio;
			mousePosition.Y *= this._coorSys.MoveRatio;
			mousePosition.X += this._coorSys.OffsetX;
			mousePosition.Y += this._coorSys.OffsetY;
		}

		/// <summary>
		/// Edges are inclusive, and Y grows upward, so Top is the largest Y. In a rect with Left 0,
		/// Right 10, Top 10 and Bottom 0, the point (10,0) counts as inside.
		/// </summary>
		private bool _IsPointInRect(Point p, CartesianRect r)
		{
			return p.X >= (double)r.Left && p.X <= (double)r.Right && p.Y <= (double)r.Top && p.Y >= (double)r.Bottom;
		}

		private void DataGrid_PlxComponents_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The handler does nothing while a drag selection, a tree view action or a search box
			// is writing the grid selection, which keeps those paths from being undone mid-update.
			if (this.DataGrid_PlxComponents.SelectedItems.Count > 0 && !this._dragSelect && this.DataGrid_PlxComponents.SelectedItems.Count > 0 && !this._inTreeView && this.DataGrid_PlxComponents.SelectedItems.Count > 0 && !this._textboxSearch)
			{
				this.TreeViewSelectedItems = new List<PlxComponentViewModel>();
				if (Keyboard.Modifiers != ModifierKeys.Shift || Keyboard.Modifiers != ModifierKeys.Control)
				{
					this._selectedDisplayBoards.Clear();
					this._selectedDisplayComponents.Clear();
					this._selectedBoards.Clear();
					this._selectRegion.Clear();
				}
				// Display geometries and tree items are rebuilt from the grid's current selection,
				// and the info panel ends on the last item added.
				foreach (PlxComponentViewModel plxComponentViewModel in this.DataGrid_PlxComponents.SelectedItems)
				{
					if (this._selectedDisplayComponents.Contains(plxComponentViewModel.DisplayGeometry))
					{
						this._selectedDisplayComponents.Remove(plxComponentViewModel.DisplayGeometry);
						this.TreeViewSelectedItems.Remove(plxComponentViewModel);
					}
					else
					{
						this._selectedDisplayComponents.Add(plxComponentViewModel.DisplayGeometry);
						this.StackPanel_ComponentInformation.DataContext = plxComponentViewModel;
						this.TreeViewSelectedItems.Add(plxComponentViewModel);
					}
				}
				// The tree view is driven from the rebuilt list so that it mirrors the grid.
				this.SetTreeViewSelectedItem(this.TreeViewSelectedItems);
			}
		}

		private void DataGrid_ePlxComponents_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.DataGrid_ePlxComponents.SelectedItems != null)
			{
				// Each selected row is cast to List<string>, so a row of any other type throws
				// InvalidCastException.
				foreach (object obj in this.DataGrid_ePlxComponents.SelectedItems)
				{
					((List<string>)obj).Count<string>();
				}
			}
		}

		/// <summary>
		/// Opens this control's own context menu rather than one owned by the grid; nothing happens
		/// when no menu is set.
		/// </summary>
		private void DataGrid_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (base.ContextMenu != null)
			{
				base.ContextMenu.IsOpen = true;
			}
		}

		/// <summary>
		/// Adds the rotation to the angle, or subtracts it when counterclockwise, and wraps the
		/// result. For a current angle in 0 to 359 and a rotation up to 360, the result also stays
		/// in 0 to 359. For example, 315 + 90 = 405 becomes 45, and 0 - 45 = -45 becomes 315.
		/// </summary>
		private int _Rotate(int currectDegree, int rotation, bool clockwise)
		{
			if (!clockwise)
			{
				rotation = -rotation;
			}
			int degree = currectDegree + rotation;
			if (degree >= 360)
			{
				degree -= 360;
			}
			if (degree < 0)
			{
				degree = 360 + degree;
			}
			if (Math.Abs(degree) == 360)
			{
				degree = 0;
			}
			return degree;
		}

		private void MenuItemClick_Rotate45(object sender, RoutedEventArgs e)
		{
			// With nothing selected and All checked, every component on every board is rotated,
			// and the handler returns before the selection checks.
			if (this.DataGrid_PlxComponents.SelectedItems.Count == 0 && this.CheckBox_All.IsChecked.Value)
			{
				for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
				{
					for (int j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
					{
						this._plxFile.Panel.Boards[i].Components[j].Orientation = this._Rotate(this._plxFile.Panel.Boards[i].Components[j].Orientation, 45, this.CheckBox_Clockwise.IsChecked.Value);
					}
				}
				return;
			}
			// The checked option is applied. The options are one radio group, so a component is
			// rotated by one option only.
			if (this.DataGrid_PlxComponents.SelectedItems.Count > 0 && (this.CheckBox_PartNumber.IsChecked.Value || this.CheckBox_Shape.IsChecked.Value || this.CheckBox_This.IsChecked.Value || this.CheckBox_Selected.IsChecked.Value || this.CheckBox_All.IsChecked.Value))
			{
				// Each option below is tested on its own, in the order part number, shape,
				// selected, this, all. The reference component for part number, shape and this is
				// SelectedItem, the first selected row.
				if (this.DataGrid_PlxComponents.SelectedItems.Count > 0 && this.CheckBox_PartNumber.IsChecked.Value)
				{
					// Every component on the panel with the same part number is rotated, including
					// the selected one.
					PlxComponentViewModel plxComponentViewModel = (PlxComponentViewModel)this.DataGrid_PlxComponents.SelectedItem;
					string partNumber = plxComponentViewModel.PartNumber;
					for (int k = 0; k < this._plxFile.Panel.Boards.Count; k++)
					{
						for (int l = 0; l < this._plxFile.Panel.Boards[k].Components.Count; l++)
						{
							if (this._plxFile.Panel.Boards[k].Components[l].PartNumber == partNumber)
							{
								this._plxFile.Panel.Boards[k].Components[l].Orientation = this._Rotate(this._plxFile.Panel.Boards[k].Components[l].Orientation, 45, this.CheckBox_Clockwise.IsChecked.Value);
							}
						}
					}
				}
				if (this.DataGrid_PlxComponents.SelectedItems.Count > 0 && this.CheckBox_Shape.IsChecked.Value)
				{
					PlxComponentViewModel plxComponentViewModel2 = (PlxComponentViewModel)this.DataGrid_PlxComponents.SelectedItem;
					string shape = plxComponentViewModel2.Shape;
					for (int m = 0; m < this._plxFile.Panel.Boards.Count; m++)
					{
						for (int n = 0; n < this._plxFile.Panel.Boards[m].Components.Count; n++)
						{
							if (this._plxFile.Panel.Boards[m].Components[n].Shape == shape)
							{
								this._plxFile.Panel.Boards[m].Components[n].Orientation = this._Rotate(this._plxFile.Panel.Boards[m].Components[n].Orientation, 45, this.CheckBox_Clockwise.IsChecked.Value);
							}
						}
					}
				}
				// Only the rows selected in the grid are rotated, each by one step.
				if (this.DataGrid_PlxComponents.SelectedItems.Count > 0 && this.CheckBox_Selected.IsChecked.Value)
				{
					foreach (object obj in this.DataGrid_PlxComponents.SelectedItems)
					{
						PlxComponentViewModel plxComponentViewModel3 = (PlxComponentViewModel)obj;
						plxComponentViewModel3.Orientation = this._Rotate(plxComponentViewModel3.Orientation, 45, this.CheckBox_Clockwise.IsChecked.Value);
					}
				}
				if (this.DataGrid_PlxComponents.SelectedItems.Count > 0 && this.CheckBox_This.IsChecked.Value)
				{
					PlxComponentViewModel plxComponentViewModel4 = (PlxComponentViewModel)this.DataGrid_PlxComponents.SelectedItem;
					plxComponentViewModel4.Orientation = this._Rotate(plxComponentViewModel4.Orientation, 45, this.CheckBox_Clockwise.IsChecked.Value);
				}
				if (this.DataGrid_PlxComponents.SelectedItems.Count > 0 && this.CheckBox_All.IsChecked.Value)
				{
					for (int boardIndex = 0; boardIndex < this._plxFile.Panel.Boards.Count; boardIndex++)
					{
						for (int componentIndex = 0; componentIndex < this._plxFile.Panel.Boards[boardIndex].Components.Count; componentIndex++)
						{
							this._plxFile.Panel.Boards[boardIndex].Components[componentIndex].Orientation = this._Rotate(this._plxFile.Panel.Boards[boardIndex].Components[componentIndex].Orientation, 45, this.CheckBox_Clockwise.IsChecked.Value);
						}
					}
				}
			}
			else if (this.DataGrid_PlxComponents.SelectedItems.Count > 0)
			{
				MessageBox.Show(this.message12);
			}
			else
			{
				MessageBox.Show(this.message13);
			}
		}

		/// <summary>
		/// Rotates components by 90 degrees with the same selection rules as the 45 degree handler,
		/// except that the this option is tested before the selected option.
		/// </summary>
		private void MenuItemClick_Rotate90(object sender, RoutedEventArgs e)
		{
			if (this.DataGrid_PlxComponents.SelectedItems.Count == 0 && this.CheckBox_All.IsChecked.Value)
			{
				for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
				{
					for (int j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
					{
						this._plxFile.Panel.Boards[i].Components[j].Orientation = this._Rotate(this._plxFile.Panel.Boards[i].Components[j].Orientation, 90, this.CheckBox_Clockwise.IsChecked.Value);
					}
				}
				return;
			}
			if (this.DataGrid_PlxComponents.SelectedItems.Count > 0 && (this.CheckBox_PartNumber.IsChecked.Value || this.CheckBox_Shape.IsChecked.Value || this.CheckBox_This.IsChecked.Value || this.CheckBox_Selected.IsChecked.Value || this.CheckBox_All.IsChecked.Value))
			{
				if (this.DataGrid_PlxComponents.SelectedItems.Count > 0 && this.CheckBox_PartNumber.IsChecked.Value)
				{
					// The part number comes from the first selected row and is matched across
					// every board.
					PlxComponentViewModel plxComponentViewModel = (PlxComponentViewModel)this.DataGrid_PlxComponents.SelectedItem;
					string partNumber = plxComponentViewModel.PartNumber;
					for (int k = 0; k < this._plxFile.Panel.Boards.Count; k++)
					{
						for (int l = 0; l < this._plxFile.Panel.Boards[k].Components.Count; l++)
						{
							if (this._plxFile.Panel.Boards[k].Components[l].PartNumber == partNumber)
							{
								this._plxFile.Panel.Boards[k].Components[l].Orientation = this._Rotate(this._plxFile.Panel.Boards[k].Components[l].Orientation, 90, this.CheckBox_Clockwise.IsChecked.Value);
							}
						}
					}
				}
				if (this.DataGrid_PlxComponents.SelectedItems.Count > 0 && this.CheckBox_Shape.IsChecked.Value)
				{
					// The shape comes from the first selected row, and every component with an
					// equal shape string is rotated.
					PlxComponentViewModel plxComponentViewModel2 = (PlxComponentViewModel)this.DataGrid_PlxComponents.SelectedItem;
					string shape = plxComponentViewModel2.Shape;
					for (int m = 0; m < this._plxFile.Panel.Boards.Count; m++)
					{
						for (int n = 0; n < this._plxFile.Panel.Boards[m].Components.Count; n++)
						{
							if (this._plxFile.Panel.Boards[m].Components[n].Shape == shape)
							{
								this._plxFile.Panel.Boards[m].Components[n].Orientation = this._Rotate(this._plxFile.Panel.Boards[m].Components[n].Orientation, 90, this.CheckBox_Clockwise.IsChecked.Value);
							}
						}
					}
				}
				if (this.DataGrid_PlxComponents.SelectedItems.Count > 0 && this.CheckBox_This.IsChecked.Value)
				{
					PlxComponentViewModel plxComponentViewModel3 = (PlxComponentViewModel)this.DataGrid_PlxComponents.SelectedItem;
					plxComponentViewModel3.Orientation = this._Rotate(plxComponentViewModel3.Orientation, 90, this.CheckBox_Clockwise.IsChecked.Value);
				}
				if (this.DataGrid_PlxComponents.SelectedItems.Count > 0 && this.CheckBox_Selected.IsChecked.Value)
				{
					foreach (object obj in this.DataGrid_PlxComponents.SelectedItems)
					{
						PlxComponentViewModel plxComponentViewModel4 = (PlxComponentViewModel)obj;
						plxComponentViewModel4.Orientation = this._Rotate(plxComponentViewModel4.Orientation, 90, this.CheckBox_Clockwise.IsChecked.Value);
					}
				}
				// With a selection present and All checked, every component on the panel is
				// rotated, in addition to any earlier option that matched.
				if (this.DataGrid_PlxComponents.SelectedItems.Count > 0 && this.CheckBox_All.IsChecked.Value)
				{
					for (int boardIndex = 0; boardIndex < this._plxFile.Panel.Boards.Count; boardIndex++)
					{
						for (int componentIndex = 0; componentIndex < this._plxFile.Panel.Boards[boardIndex].Components.Count; componentIndex++)
						{
							this._plxFile.Panel.Boards[boardIndex].Components[componentIndex].Orientation = this._Rotate(this._plxFile.Panel.Boards[boardIndex].Components[componentIndex].Orientation, 90, this.CheckBox_Clockwise.IsChecked.Value);
						}
					}
				}
			}
			else if (this.DataGrid_PlxComponents.SelectedItems.Count > 0)
			{
				MessageBox.Show(this.message12);
			}
			else
			{
				MessageBox.Show(this.message13);
			}
		}
	}
}
