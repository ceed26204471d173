using System;

namespace AlveMex.Controls.WPF
{
	static class NumericExtensions
	{
		/// <summary>
		/// Нормализация параметра.
		/// </summary>
		/// <param name="self">Значение</param>
		/// <param name="min">Минимальное значение</param>
		/// <param name="max">Максимальное значение</param>
		public static double Clamp1(this double self, double min, double max) => Math.Min(max, Math.Max(self, min));

		public static int Clamp1(this int self, int min, int max) => Math.Min(max, Math.Max(self, min));
	}
}
