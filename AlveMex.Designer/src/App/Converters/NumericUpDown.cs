using System;

namespace App.Converters
{
    /// <summary>The number box for whole numbers; the step is 1 and the range is that of int.</summary>
    public class NumericUpDown : BoundValueBase<int>
    {
        static NumericUpDown()
        {
            Register(typeof(NumericUpDown), 1, int.MinValue, int.MaxValue);
        }

        public NumericUpDown() : base(int.Parse, decimal.ToInt32, (a, b) => a <= b, (a, b) => a >= b)
        {
        }

        /// <summary>Sums beyond the range of int stop at its ends.</summary>
        protected override int Add(int left, int right)
        {
            return (int)Math.Clamp((long)left + right, int.MinValue, int.MaxValue);
        }

        protected override int Subtract(int left, int right)
        {
            return (int)Math.Clamp((long)left - right, int.MinValue, int.MaxValue);
        }
    }
}
