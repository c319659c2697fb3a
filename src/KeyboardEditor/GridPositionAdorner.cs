/*
 * Marks the Grid cell under a given point. ShowGridBounds finds the column and row containing the
 * point and stores their indices in GridPosition. It also keeps the cell's rectangle for OnRender,
 * then shows the adorner and requests a redraw. Hide only hides it. Hit testing is off, so mouse
 * input reaches the grid beneath.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Bririvia.KeyboardEditor
{
	public class GridPositionAdorner : Adorner
	{
		private Rect m_gridRect;

		public GridPositionAdorner(UIElement adornedElement) : base(adornedElement)
		{
			this.IsHitTestVisible = false;
			this.Visibility = Visibility.Hidden;
		}

		public Point GridPosition
		{
			get;
			private set;
		}

		public void ShowGridBounds(Point pt)
		{
			// The adorned element must be a Grid, and pt is read in its coordinates.
			Grid grid = (Grid)this.AdornedElement;

			Rect r = new Rect();
			Int32 i = 0;
			Int32 j = 0;

			foreach(ColumnDefinition colDef in grid.ColumnDefinitions)
			{
				// The <= test puts a point lying exactly on a boundary into the left cell.
				// Example: with widths 40 and 40, X = 40 gives column 0 and X = 41 gives column 1.
				if(pt.X <= r.X + colDef.ActualWidth)
				{
					r.Width = colDef.ActualWidth;
					break;
				}

				r.X = r.X + colDef.ActualWidth;
				i++;
			}

			foreach(RowDefinition rowDef in grid.RowDefinitions)
			{
				if(pt.Y <= r.Y + rowDef.ActualHeight)
				{
					r.Height = rowDef.ActualHeight;
					break;
				}

				r.Y = r.Y + rowDef.ActualHeight;
				j++;
			}

			this.GridPosition = new Point(i, j);
			m_gridRect = r;
			this.Visibility = Visibility.Visible;
			AdornerLayer.GetAdornerLayer(this.AdornedElement).Update();
		}

		public void Hide()
		{
			this.Visibility = Visibility.Hidden;
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			Grid grid = (Grid)this.AdornedElement;


			drawingContext.DrawRectangle(Brushes.Transparent, new Pen(Brushes.White, 4), m_gridRect);
			drawingContext.DrawRectangle(Brushes.Transparent, new Pen(Brushes.Red, 2), m_gridRect);
			
			base.OnRender(drawingContext);
		}
	}
}
