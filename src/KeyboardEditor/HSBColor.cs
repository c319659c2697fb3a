/*
 * Holds a color as hue in degrees, saturation and brightness as fractions, and alpha, using the
 * HSV model. From(Color) derives these values from the byte channels, and ToColor rebuilds the
 * channels from them. The four-argument From builds a value directly and takes alpha first.
 */
using System;
using System.Windows.Media;

namespace Bririvia.KeyboardEditor
{
	public struct HSBColor
	{
		public Double Hue
		{
			get;
			private set;
		}

		public Double Saturation
		{
			get;
			private set;
		}

		public Double Brightness
		{
			get;
			private set;
		}

		public Double Alpha
		{
			get;
			private set;
		}

		public static HSBColor From(Double a, Double h, Double s, Double b)
		{
			return(new HSBColor()
			{
				Hue = h,
				Saturation = s,
				Brightness = b,
				Alpha = a,
			});
		}

		public static HSBColor From(Color color)
		{
			HSBColor hsbColor = new HSBColor();

			// h
			if (Math.Max(color.R, Math.Max(color.G, color.B)) == Math.Min(color.R, Math.Min(color.G, color.B)))
			{
				hsbColor.Hue = 0;
			}
			else
			{
				if (Math.Max(color.R, Math.Max(color.G, color.B)) == color.R)
				{
					// Hue depends on which channel is largest, offset by 0, 120 or 240 degrees.
					// Red is tested first, so ties go to red, then green. Example: (255, 0, 255)
					// has red as the max and gives 60 * (0 - 255) / 255 = -60.
					hsbColor.Hue = 60.0 * (color.G - color.B) / (Math.Max(color.R, Math.Max(color.G, color.B)) - Math.Min(color.R, Math.Min(color.G, color.B)));
				}
				else if (Math.Max(color.R, Math.Max(color.G, color.B)) == color.G)
				{
					hsbColor.Hue = 60.0 * (color.B - color.R) / (Math.Max(color.R, Math.Max(color.G, color.B)) - Math.Min(color.R, Math.Min(color.G, color.B))) + 120;
				}
				else
				{
					hsbColor.Hue = 60.0 * (color.R - color.G) / (Math.Max(color.R, Math.Max(color.G, color.B)) - Math.Min(color.R, Math.Min(color.G, color.B))) + 240;
				}
			}

			// Negative hues wrap into 0 to 360; the -60 above becomes 300.
			while (hsbColor.Hue < 0)
			{
				hsbColor.Hue += 360;
			}

			// s
			if (Math.Max(color.R, Math.Max(color.G, color.B)) == 0)
			{
				hsbColor.Saturation = 0;
			}
			else
			{
				// Saturation is (max - min) / max, giving 1 for (255, 0, 255) and 0 for grays.
				hsbColor.Saturation = (Double)(Math.Max(color.R, Math.Max(color.G, color.B)) - Math.Min(color.R, Math.Min(color.G, color.B))) / Math.Max(color.R, Math.Max(color.G, color.B));
			}

			// b
			hsbColor.Brightness = Math.Max(color.R, Math.Max(color.G, color.B)) / 255.0;


			// Alpha keeps the 0 to 255 byte scale, unlike the other components, and ToColor casts
			// it straight back.
			hsbColor.Alpha = color.A;

			return (hsbColor);
		}

		public Color ToColor()
		{
			Double max = this.Brightness * 255;
			// Scales brightness back to 0 to 255 and derives the smallest channel from saturation.
			// Example: brightness 1 and saturation 1 give max 255 and min 0.
			Double min = max - this.Saturation * max;
			Byte r = 0;
			Byte g = 0;
			Byte b = 0;

			// Each 60-degree sector fixes one channel at max and one at min, and interpolates the
			// third linearly. Hue 0 with the values above gives (255, 0, 0). Byte casts truncate
			// any fraction.
			if (this.Hue <= 60)
			{
				r = (Byte)max;
				g = (Byte)(this.Hue * (max - min) / 60 + min);
				b = (Byte)min;
			}
			else if (this.Hue <= 120)
			{
				r = (Byte)((120 - this.Hue) * (max - min) / 60 + min);
				g = (Byte)max;
				b = (Byte)min;
			}
			else if (this.Hue <= 180)
			{
				r = (Byte)min;
				g = (Byte)max;
				b = (Byte)((this.Hue - 120) * (max - min) / 60 + min);
			}
			else if (this.Hue <= 240)
			{
				r = (Byte)min;
				g = (Byte)((240 - this.Hue) * (max - min) / 60 + min);
				b = (Byte)max;
			}
			else if (this.Hue <= 300)
			{
				r = (Byte)((this.Hue - 240) * (max - min) / 60 + min);
				g = (Byte)min;
				b = (Byte)max;
			}
			else
			{
				r = (Byte)max;
				g = (Byte)min;
				b = (Byte)((360 - this.Hue) * (max - min) / 60 + min);
			}


			return (Color.FromArgb((Byte)this.Alpha, r, g, b));
		}
	}
}
