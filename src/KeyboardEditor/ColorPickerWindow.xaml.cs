/*
 * Shows a color picker dialog. The constructor splits the starting color into hue, saturation,
 * brightness and alpha slider values, and each slider change rebuilds SelectedColor from all four.
 * Callers read SelectedColor after ShowDialog returns true.
 */
using System.Windows;
using System.Windows.Media;

namespace Bririvia.KeyboardEditor
{
    /// <summary>
    /// 色相・彩度・明度・不透明度で色を選ぶダイアログです。
    /// </summary>
    public partial class ColorPickerWindow : Window
    {
        public ColorPickerWindow(Color color)
        {
            InitializeComponent();

            HSBColor hsbColor = HSBColor.From(color);
            HueSlider.Value = hsbColor.Hue;
            SaturationSlider.Value = hsbColor.Saturation;
            BrightnessSlider.Value = hsbColor.Brightness;
            AlphaSlider.Value = hsbColor.Alpha;
            // Setting the sliders raised ValueChanged and rebuilt the color from HSB, so assigning
            // the original afterwards keeps SelectedColor exactly the passed color.
            SelectedColor = color;
            PreviewBrush.Color = color;
        }

        public Color SelectedColor { get; private set; }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Skips changes raised while InitializeComponent has not yet created these elements.
            if (PreviewBrush != null && AlphaSlider != null)
            {
                SelectedColor = HSBColor.From(AlphaSlider.Value, HueSlider.Value, SaturationSlider.Value, BrightnessSlider.Value).ToColor();
                PreviewBrush.Color = SelectedColor;
            }
            e.Handled = true;
        }

        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            e.Handled = true;
        }
    }
}
