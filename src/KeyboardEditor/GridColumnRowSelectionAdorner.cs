/*
 * Lets the user pick a whole row or column of a target Grid, or an insertion point between rows or
 * columns, by pressing, dragging and releasing the mouse over the adorned element. A caller first
 * calls one of the four Select methods. Each of them sets Mode, resets SelectedPositon to -1 and
 * shows the adorner. The left-button press captures the mouse. Each move recomputes
 * SelectedPositon from the pointer's position within the grid and asks the adorner layer to
 * redraw. The release raises ColumnRowSelected and hides the adorner. OnRender reads the same Mode
 * and SelectedPositon to draw a red highlight edged in white.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Bririvia.KeyboardEditor
{
	public class GridColumnRowSelectionAdorner : Adorner
	{
		/// <summary>
		/// Grid whose row and column definitions are measured. Pointer positions are taken relative
		/// to it, and drawing adds its origin as transformed into the adorned element's space.
		/// </summary>
		private Grid m_targetGrid;

		public GridColumnRowSelectionAdorner(UIElement adornedElement, Grid targetGrid) : base(adornedElement)
		{
			m_targetGrid = targetGrid;
			// Starts hidden. It becomes visible only through a Select method and is hidden again
			// after a captured release.
			this.Visibility = Visibility.Hidden;
			this.IsHitTestVisible = true;
		}

		public GridColumnRowSelectionModes Mode
		{
			get;
			private set;
		}

		/// <summary>
		/// Zero-based row, column or insertion index under the pointer. The value -1 means the
		/// pointer is outside the grid or has not moved since the last Select call; nothing is
		/// highlighted for -1.
		/// </summary>
		public int SelectedPositon
		{
			get;
			private set;
		}

		public void SelectInsertionRow()
		{
			this.Mode = GridColumnRowSelectionModes.SelectInsertionRow;
			this.SelectedPositon = -1;
			this.Visibility = Visibility.Visible;
		}

		public void SelectRow()
		{
			this.Mode = GridColumnRowSelectionModes.SelectRow;
			this.SelectedPositon = -1;
			this.Visibility = Visibility.Visible;
		}

		public void SelectInsertionColumn()
		{
			this.Mode = GridColumnRowSelectionModes.SelectInsertionColumn;
			this.SelectedPositon = -1;
			this.Visibility = Visibility.Visible;
		}

		public void SelectColumn()
		{
			this.Mode = GridColumnRowSelectionModes.SelectColumn;
			this.SelectedPositon = -1;
			this.Visibility = Visibility.Visible;
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// Capture keeps move and release events coming here even when the pointer leaves the
			// adorner. It also marks that the press started here, which the release handler
			// checks.
			this.CaptureMouse();
			base.OnMouseLeftButtonDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			Point position = e.GetPosition(m_targetGrid);

			switch (this.Mode)
			{
				case GridColumnRowSelectionModes.SelectRow:
				{
					int newPosition = -1;

					// A point outside the grid's measured bounds leaves newPosition at -1.
					if ((0 <= position.X && position.X < m_targetGrid.ActualWidth) &&
						(0 <= position.Y && position.Y < m_targetGrid.ActualHeight))
					{
						double yIter = 0;
						newPosition = 0;

						// Sums row heights until Y falls inside a row. Example: with heights 20
						// and 30, Y = 25 gives 1. A Y below the sum of all rows gives the row
						// count.
						foreach (RowDefinition rowDef in m_targetGrid.RowDefinitions)
						{
							if (position.Y < yIter + rowDef.ActualHeight)
							{
								break;
							}

							yIter += rowDef.ActualHeight;
							newPosition++;
						}
					}

					// The layer is updated only when the index changes, so moving within the same
					// row causes no redraw.
					if (this.SelectedPositon != newPosition)
					{
						this.SelectedPositon = newPosition;
						AdornerLayer.GetAdornerLayer(this.AdornedElement).Update();
					}
				}
				break;

				case GridColumnRowSelectionModes.SelectInsertionRow:
				{
					int newPosition = -1;

					if ((0 <= position.X && position.X < m_targetGrid.ActualWidth) &&
						(0 <= position.Y && position.Y < m_targetGrid.ActualHeight))
					{
						double yIter = 0;
						newPosition = 0;

						foreach (RowDefinition rowDef in m_targetGrid.RowDefinitions)
						{
							// Comparing against each row's midpoint picks the nearest boundary.
							// With heights 20 and 30, Y = 25 is before 20 + 15 = 35, giving 1
							// (above the second row). Y = 40 passes it and gives 2, after the last
							// row.
							if (position.Y < yIter + rowDef.ActualHeight / 2)
							{
								break;
							}

							yIter += rowDef.ActualHeight;
							newPosition++;
						}
					}

					if (this.SelectedPositon != newPosition)
					{
						this.SelectedPositon = newPosition;
						AdornerLayer.GetAdornerLayer(this.AdornedElement).Update();
					}
				}
				break;

				case GridColumnRowSelectionModes.SelectColumn:
				{
					int newPosition = -1;

					if ((0 <= position.X && position.X < m_targetGrid.ActualWidth) &&
						(0 <= position.Y && position.Y < m_targetGrid.ActualHeight))
					{
						double xIter = 0;
						newPosition = 0;

						// Same walk as the row case, summing column widths along X.
						foreach (ColumnDefinition colDef in m_targetGrid.ColumnDefinitions)
						{
							if (position.X < xIter + colDef.ActualWidth)
							{
								break;
							}

							xIter += colDef.ActualWidth;
							newPosition++;
						}
					}

					if (this.SelectedPositon != newPosition)
					{
						this.SelectedPositon = newPosition;
						AdornerLayer.GetAdornerLayer(this.AdornedElement).Update();
					}
				}
				break;

				case GridColumnRowSelectionModes.SelectInsertionColumn:
				{
					int newPosition = -1;

					if ((0 <= position.X && position.X < m_targetGrid.ActualWidth) &&
						(0 <= position.Y && position.Y < m_targetGrid.ActualHeight))
					{
						double xIter = 0;
						newPosition = 0;

						foreach (ColumnDefinition colDef in m_targetGrid.ColumnDefinitions)
						{
							// Same midpoint rule as for insertion rows, applied to column widths.
							if (position.X < xIter + colDef.ActualWidth / 2)
							{
								break;
							}

							xIter += colDef.ActualWidth;
							newPosition++;
						}
					}

					if (this.SelectedPositon != newPosition)
					{
						this.SelectedPositon = newPosition;
						AdornerLayer.GetAdornerLayer(this.AdornedElement).Update();
					}
				}
				break;
			}

			base.OnMouseMove(e);
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			// Only a release that follows a press on this adorner counts. The event is raised
			// while Mode and SelectedPositon still hold the choice, and both stay set after hiding
			// until the next Select call.
			if (this.IsMouseCaptured)
			{
				this.ReleaseMouseCapture();

				this.OnColumnRowSelected();

				this.Visibility = Visibility.Hidden;
			}

			base.OnMouseLeftButtonUp(e);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			FrameworkElement element = (FrameworkElement)this.AdornedElement;

			// A transparent fill over the whole adorned element makes the adorner hit-testable
			// across that area, so it receives mouse events where nothing visible is drawn.
			drawingContext.DrawRectangle(Brushes.Transparent, new Pen(Brushes.Transparent, 1), new Rect(new Point(0, 0), new Size(element.ActualWidth, element.ActualHeight)));


			if (this.SelectedPositon >= 0)
			{
				// Grid origin in the adorned element's coordinates; offsets summed from row and
				// column sizes are added to it.
				Point topLeft = m_targetGrid.TransformToVisual(element).Transform(new Point(0, 0));

				switch (Mode)
				{
					case GridColumnRowSelectionModes.SelectRow:
					{
						int i = 0;
						double y = 0;
						double height = 0;

						foreach (RowDefinition row in m_targetGrid.RowDefinitions)
						{
							// The height is read before the index check. On break it therefore
							// holds the selected row's height, while y holds the sum of the rows
							// above it.
							height = row.ActualHeight;

							if (i == this.SelectedPositon)
							{
								break;
							}

							y += row.ActualHeight;
							i++;
						}

						// The wide white stroke goes first and the thin red one over it, giving a
						// red outline edged in white.
						drawingContext.DrawRectangle(Brushes.Transparent, new Pen(Brushes.White, 6), new Rect(new Point(topLeft.X, topLeft.Y + y), new Size(m_targetGrid.ActualWidth, height)));
						drawingContext.DrawRectangle(Brushes.Transparent, new Pen(Brushes.Red, 2), new Rect(new Point(topLeft.X, topLeft.Y + y), new Size(m_targetGrid.ActualWidth, height)));
					}
					break;

					case GridColumnRowSelectionModes.SelectInsertionRow:
					{
						int i = 0;
						double y = 0;

						// Sums the heights of the rows above the insertion index. The line is
						// drawn at that offset across the grid's full width.
						foreach (RowDefinition row in m_targetGrid.RowDefinitions)
						{
							if (i == this.SelectedPositon)
							{
								break;
							}

							y += row.ActualHeight;
							i++;
						}

						drawingContext.DrawLine(new Pen(Brushes.White, 6), new Point(topLeft.X, topLeft.Y + y), new Point(topLeft.X + m_targetGrid.ActualWidth, topLeft.Y + y));
						drawingContext.DrawLine(new Pen(Brushes.Red, 2), new Point(topLeft.X, topLeft.Y + y), new Point(topLeft.X + m_targetGrid.ActualWidth, topLeft.Y + y));
					}
					break;

					case GridColumnRowSelectionModes.SelectColumn:
					{
						int i = 0;
						double x = 0;
						double width = 0;

						foreach (ColumnDefinition col in m_targetGrid.ColumnDefinitions)
						{
							width = col.ActualWidth;

							if (i == this.SelectedPositon)
							{
								break;
							}

							x += col.ActualWidth;
							i++;
						}

						drawingContext.DrawRectangle(Brushes.Transparent, new Pen(Brushes.White, 6), new Rect(new Point(topLeft.X + x, topLeft.Y), new Size(width, m_targetGrid.ActualHeight)));
						drawingContext.DrawRectangle(Brushes.Transparent, new Pen(Brushes.Red, 2), new Rect(new Point(topLeft.X + x, topLeft.Y), new Size(width, m_targetGrid.ActualHeight)));
					}
					break;

					case GridColumnRowSelectionModes.SelectInsertionColumn:
					{
						int i = 0;
						double x = 0;

						// Sums the widths of the columns left of the insertion index to place a
						// vertical line spanning the grid's height.
						foreach (ColumnDefinition col in m_targetGrid.ColumnDefinitions)
						{
							if (i == this.SelectedPositon)
							{
								break;
							}

							x += col.ActualWidth;
							i++;
						}
						
						drawingContext.DrawLine(new Pen(Brushes.White, 6), new Point(topLeft.X + x, topLeft.Y), new Point(topLeft.X + x, topLeft.Y + m_targetGrid.ActualHeight));
						drawingContext.DrawLine(new Pen(Brushes.Red, 2), new Point(topLeft.X + x, topLeft.Y), new Point(topLeft.X + x, topLeft.Y + m_targetGrid.ActualHeight));
					}
					break;
				}
			}
			base.OnRender(drawingContext);
		}

		public event EventHandler ColumnRowSelected;

		/// <summary>
		/// Raises ColumnRowSelected with empty arguments when a handler is attached.
		/// </summary>
		private void OnColumnRowSelected()
		{
			if(ColumnRowSelected != null)
			{
				ColumnRowSelected(this, EventArgs.Empty);
			}
		}
	}
}
