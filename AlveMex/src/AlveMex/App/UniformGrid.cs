/*
 * Grid that places added views left to right in a fixed number of equal-width columns and adds one
 * equal-height row whenever the current rows are full.
 */
using System;
using Xamarin.Forms;

namespace AlveMex.App
{
    internal class UniformGrid : Grid
    {
        public int Columns { get; }
        public UniformGrid(int columns)
        {
            ColumnSpacing = 0;
            RowSpacing = 0;
            // A zero or negative count becomes one column, so AddItem never divides by zero.
            Columns = Math.Max(columns, 1);
            for (int i = 0; i < Columns; i++)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }
        }
        public void AddItem(View view)
        {
            // With 3 columns and 0 children, 1/3 > 0 creates row 0; with 3 children, 4/3 > 1 opens
            // row 1, and the view lands at column 3 % 3 = 0.
            if ((Children.Count + 1d) / Columns > RowDefinitions.Count)
            {
                RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            }
            int row = RowDefinitions.Count - 1;
            int rowSpan = 1;
            int column = Children.Count % Columns;
            int columnSpan = 1;
            Children.Add(view, column, column + columnSpan, row, row + rowSpan);
        }
    }
}
