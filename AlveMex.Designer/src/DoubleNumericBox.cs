/*
 * Specializes the bound numeric box for double values, giving the base class parsing, decimal
 * conversion, inclusive comparisons and arithmetic.
 */
using System.Windows;
using App.Converters;

public class DoubleNumericBox : BoundValueBase<double>
{
    static DoubleNumericBox()
    {
        // The bounds run from negative to positive infinity, so they set no finite limit.
        Register(typeof(DoubleNumericBox), 1, double.NegativeInfinity, double.PositiveInfinity);
    }

    public DoubleNumericBox() : base(double.Parse, decimal.ToDouble, (a, b) => a <= b, (a, b) => a >= b)
    {
    }

    protected override double Subtract(double left, double right)
    {
        return left - right;
    }

    protected override double Add(double left, double right)
    {
        return left + right;
    }
}
