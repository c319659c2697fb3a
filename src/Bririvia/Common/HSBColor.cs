/*
 * Holds a colour as hue, saturation, brightness and alpha, and converts to and from WPF Color with
 * the usual max/min channel formulas. From(Color) finds the hue from whichever RGB channel is
 * largest. ToColor rebuilds the channels from the 60-degree hue sector. Alpha passes through on
 * the 0–255 scale, and the private setters mean values only come in through the From factories.
 */
using System;
using System.Windows.Media;

namespace Bririvia.Common
{
	/// <summary>
	/// HSB (色相・彩度・明度) 色空間で表した色
	/// </summary>
	public struct HSBColor
	{
		#region プロパティ
		#region Hue: Double
		/// <summary>色相 (0.0 ～ 360.0)</summary>
		public double Hue { get; private set; }
		#endregion

		#region Saturation: Double
		/// <summary>彩度 (0.0 ～ 1.0) </summary>
		public double Saturation { get; private set; }
		#endregion

		#region Brightness: Double
		/// <summary>明度 (0.0 ～ 1.0) </summary>
		/// <description>HSVにおいてはValueと呼ばれているもの</description>
		public double Brightness { get; private set; }
		#endregion

		#region Alpha: Double
		/// <summary>透明度 (0 ～ 255)</summary>
		public double Alpha { get; private set; }
		#endregion
		#endregion

		#region 公開関数
		#region From
		/// <summary>
		/// HSB と　透明度 から HSBColor 構造体を生成
		/// </summary>
		/// <param name="a">アルファ値</param>
		/// <param name="h">色相</param>
		/// <param name="s">彩度</param>
		/// <param name="b">明度</param>
		/// <returns>生成した HSBColor 構造体</returns>
		public static HSBColor From(double a, double h, double s, double b)
		{
			// Values are stored as given, with no clamping to the documented ranges.
			return new HSBColor() { Hue = h, Saturation = s, Brightness = b, Alpha = a };
		}
		/// <summary>
		/// System.Windows.Media.Colorの色から HSBColor 構造体を生成
		/// </summary>
		/// <param name="color">色</param>
		/// <returns>生成した HSBColor 構造体</returns>
		public static HSBColor From(Color color)
		{
			HSBColor hsb = new HSBColor();

			byte max = Math.Max(color.R, Math.Max(color.G, color.B));
			byte min = Math.Min(color.R, Math.Min(color.G, color.B));

			// When all channels are equal the colour is grey and the hue is set to 0, which avoids
			// dividing by zero. For pure red (255,0,0) the R branch gives 60*(0-0)/255 = 0.
			if (max == min)
				hsb.Hue = 0;
			else if (max == color.R)
				hsb.Hue = (60D * (color.G - color.B) / (max - min));
			else if (max == color.G)
				hsb.Hue = (60D * (color.B - color.R) / (max - min) + 120);
			else
				hsb.Hue = (60D * (color.R - color.G) / (max - min) + 240);

			// Only the R branch can go negative. For (255,0,128) it gives 60*(0-128)/255 ≈ -30.1,
			// and adding 360 turns that into about 329.9.
			while (hsb.Hue < 0)
				hsb.Hue += 360;

			// Black has max 0, so saturation is forced to 0 instead of dividing by zero.
			hsb.Saturation = (max == 0) ? 0D : ((double)(max - min) / max);
			hsb.Brightness = (max / 255D);
			hsb.Alpha = color.A;

			return hsb;
		}
		#endregion

		#region ToColor
		/// <summary>
		/// HSB色空間から RGB色空間へ色を変換
		/// </summary>
		/// <returns>Color 系の色</returns>
		public Color ToColor()
		{
			// The brightness and saturation become the largest and smallest channel values. For
			// B=1 and S=0.5, max is 255 and min is 127.5.
			double max = (Brightness * 255);
			double min = max - ((Saturation) * max);
			byte red = 0;
			byte green = 0;
			byte blue = 0;
			// Each 60-degree sector keeps one channel at max and one at min and interpolates the
			// third. For hue 30 with max 255 and min 0, green = 30*255/60 = 127.5, and the byte
			// cast truncates this to 127.
			if (Hue <= 60)
			{
				red = (byte)(max);
				green = (byte)(Hue * (max - min) / 60 + min);
				blue = (byte)(min);
			}
			else if (Hue <= 120)
			{
				red = (byte)((120 - Hue) * (max - min) / 60 + min);
				green = (byte)(max);
				blue = (byte)(min);
			}
			else if (Hue <= 180)
			{
				red = (byte)(min);
				green = (byte)(max);
				blue = (byte)((Hue - 120) * (max - min) / 60 + min);
			}
			else if (Hue <= 240)
			{
				red = (byte)(min);
				green = (byte)((240 - Hue) * (max - min) / 60 + min);
				blue = (byte)(max);
			}
			else if (Hue <= 300)
			{
				red = (byte)((Hue - 240) * (max - min) / 60 + min);
				green = (byte)(min);
				blue = (byte)(max);
			}
			else
			{
				red = (byte)(max);
				green = (byte)(min);
				blue = (byte)((360 - Hue) * (max - min) / 60 + min);
			}
			// The byte cast drops any fraction of Alpha.
			return Color.FromArgb((byte)Alpha, red, green, blue);
		}
		#endregion
		#endregion
	}
}
