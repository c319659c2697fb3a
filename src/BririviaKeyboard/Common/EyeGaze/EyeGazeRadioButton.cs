/*
 * Provides a RadioButton-derived IEyeGazeFocusableControl that shares its look and its events with
 * the other eye-gaze controls. The static constructor adds this type as an extra owner of several
 * existing members: EyeGazeButton's focus and pointer-over properties, EyeGazeCheckBox's
 * check-mark brushes and EyeGazeButton's three routed events. IsEyeGazeFocused carries a change
 * callback that turns each flip of the flag into GotEyeGazeFocus or LostEyeGazeFocus, and
 * OnEyeGezeClick raises the click event on request. ScreenBounds and GazeFocusScreenBounds give
 * the control's rectangle, or its gazeFocus part's, in screen coordinates, or Rect.Empty if the
 * conversion throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Bririvia.Keyboard.Common.EyeGaze
{
    public class EyeGazeRadioButton : RadioButton, IEyeGazeFocusableControl
    {
        /// <summary>
        /// Assigned in the static constructor. After AddOwner, each field refers to the same
        /// DependencyProperty instance as the matching EyeGazeButton or EyeGazeCheckBox field, so a
        /// setter written with either identifier sets the same property.
        /// </summary>
        public static DependencyProperty IsEyeGazeFocusedProperty;
        public static DependencyProperty EyeGazeFocusStyleProperty;

        public static DependencyProperty CheckedBackgroundProperty;
        public static DependencyProperty UncheckedMarkBorderBrushProperty;
        public static DependencyProperty UncheckedMarkBrushProperty;
        public static DependencyProperty CheckedMarkBorderBrushProperty;
        public static DependencyProperty CheckedMarkBrushProperty;

        /// <summary>
        /// These focus and pointer-over properties keep EyeGazeButton's metadata and defaults,
        /// since their AddOwner calls pass none.
        /// </summary>
        public static DependencyProperty EyeGazeFocusBrushProperty;
        public static DependencyProperty EyeGazeFocusForegroundProperty;
        public static DependencyProperty EyeGazeFocusBackgroundProperty;
        public static DependencyProperty PointerOverFrameBrushProperty;
        public static DependencyProperty PointerOverColor1Property;
        public static DependencyProperty PointerOverColor2Property;
        public static DependencyProperty PointerOverColor3Property;

        /// <summary>
        /// The routed event fields likewise end up as the EyeGazeButton events themselves, which is
        /// why the event accessors below can use EyeGazeButton's identifiers.
        /// </summary>
        public static RoutedEvent EyeGezeClickEvent;
        public static RoutedEvent GotEyeGazeFocusEvent;
        public static RoutedEvent LostEyeGazeFocusEvent;

        /// <summary>
        /// Touching the EyeGazeButton and EyeGazeCheckBox static fields runs their type
        /// initialization first, so their registrations exist before this type adds itself as
        /// owner.
        /// </summary>
        static EyeGazeRadioButton()
        {
            EyeGazeFocusStyleProperty = EyeGazeButton.EyeGazeFocusStyleProperty.AddOwner(typeof(EyeGazeRadioButton));
            // The new metadata, with a false default and the change callback, is registered for
            // this owner only. Every other AddOwner call here keeps the original owner's metadata
            // and defaults.
            IsEyeGazeFocusedProperty = EyeGazeButton.IsEyeGazeFocusedProperty.AddOwner(typeof(EyeGazeRadioButton),
                new PropertyMetadata(false, DependencyProperty_PropertyChanged));

            CheckedBackgroundProperty = EyeGazeCheckBox.CheckedBackgroundProperty.AddOwner(typeof(EyeGazeRadioButton));
            UncheckedMarkBorderBrushProperty = EyeGazeCheckBox.UncheckedMarkBorderBrushProperty.AddOwner(typeof(EyeGazeRadioButton));
            UncheckedMarkBrushProperty = EyeGazeCheckBox.UncheckedMarkBrushProperty.AddOwner(typeof(EyeGazeRadioButton));
            CheckedMarkBorderBrushProperty = EyeGazeCheckBox.CheckedMarkBorderBrushProperty.AddOwner(typeof(EyeGazeRadioButton));
            CheckedMarkBrushProperty = EyeGazeCheckBox.CheckedMarkBrushProperty.AddOwner(typeof(EyeGazeRadioButton));

            EyeGazeFocusBrushProperty = EyeGazeButton.EyeGazeFocusBrushProperty.AddOwner(typeof(EyeGazeRadioButton));
            EyeGazeFocusForegroundProperty = EyeGazeButton.EyeGazeFocusForegroundProperty.AddOwner(typeof(EyeGazeRadioButton));
            EyeGazeFocusBackgroundProperty = EyeGazeButton.EyeGazeFocusBackgroundProperty.AddOwner(typeof(EyeGazeRadioButton));
            PointerOverFrameBrushProperty = EyeGazeButton.PointerOverFrameBrushProperty.AddOwner(typeof(EyeGazeRadioButton));
            PointerOverColor1Property = EyeGazeButton.PointerOverColor1Property.AddOwner(typeof(EyeGazeRadioButton));
            PointerOverColor2Property = EyeGazeButton.PointerOverColor2Property.AddOwner(typeof(EyeGazeRadioButton));
            PointerOverColor3Property = EyeGazeButton.PointerOverColor3Property.AddOwner(typeof(EyeGazeRadioButton));

            EyeGezeClickEvent = EyeGazeButton.EyeGezeClickEvent.AddOwner(typeof(EyeGazeRadioButton));
            GotEyeGazeFocusEvent = EyeGazeButton.GotEyeGazeFocusEvent.AddOwner(typeof(EyeGazeRadioButton));
            LostEyeGazeFocusEvent = EyeGazeButton.LostEyeGazeFocusEvent.AddOwner(typeof(EyeGazeRadioButton));
        }

        public EyeGazeRadioButton()
        {
            // The flag is an ordinary auto-property, so bindings and style setters cannot change
            // it. Every instance starts with it set to true.
            this.CanClick = true;
        }

        private static void DependencyProperty_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The property check guards the cast of d. The metadata is registered only for this
            // type and types derived from it, so d is an EyeGazeRadioButton here.
            if (e.Property == EyeGazeRadioButton.IsEyeGazeFocusedProperty)
            {
                // The callback runs only on an actual change of the effective value, so each
                // raised Got is followed by at most one Lost before the next Got.
                if ((bool)e.NewValue == true)
                {
                    ((EyeGazeRadioButton)d).OnGotEyeGazeFocus();
                }
                else
                {
                    ((EyeGazeRadioButton)d).OnLostEyeGazeFocus();
                }
            }
        }

        #region プロパティ

        /// <summary>
        /// フォーカスビジュアルスタイル
        /// </summary>
        public Style EyeGazeFocusStyle
        {
            get { return (Style)GetValue(EyeGazeFocusStyleProperty); }
            set { SetValue(EyeGazeFocusStyleProperty, value); }
        }

        /// <summary>
        /// フォーカスが当たっているかどうか
        /// </summary>
        public bool IsEyeGazeFocused
        {
            get { return (bool)GetValue(IsEyeGazeFocusedProperty); }
            // Setting a different value here is what raises GotEyeGazeFocus or LostEyeGazeFocus,
            // through the change callback.
            set { SetValue(IsEyeGazeFocusedProperty, value); }
        }

        public Brush CheckedBackground
        {
            get { return (Brush)GetValue(CheckedBackgroundProperty); }
            set { SetValue(CheckedBackgroundProperty, value); }
        }

        public Brush UncheckedMarkBorderBrush
        {
            get { return (Brush)GetValue(UncheckedMarkBorderBrushProperty); }
            set { SetValue(UncheckedMarkBorderBrushProperty, value); }
        }

        public Brush UncheckedMarkBrush
        {
            get { return (Brush)GetValue(UncheckedMarkBrushProperty); }
            set { SetValue(UncheckedMarkBrushProperty, value); }
        }

        public Brush CheckedMarkBorderBrush
        {
            get { return (Brush)GetValue(CheckedMarkBorderBrushProperty); }
            set { SetValue(CheckedMarkBorderBrushProperty, value); }
        }

        public Brush CheckedMarkBrush
        {
            get { return (Brush)GetValue(CheckedMarkBrushProperty); }
            set { SetValue(CheckedMarkBrushProperty, value); }
        }

        /// <summary>
        /// フォーカスが当たっている部分の罫線部分の色
        /// </summary>
        public Brush EyeGazeFocusBrush
        {
            get { return (Brush)GetValue(EyeGazeFocusBrushProperty); }
            set { SetValue(EyeGazeFocusBrushProperty, value); }
        }

        /// <summary>
        /// フォーカスが当たっている部分の文字の色
        /// </summary>
        public Brush EyeGazeFocusForeground
        {
            get { return (Brush)GetValue(EyeGazeFocusForegroundProperty); }
            set { SetValue(EyeGazeFocusForegroundProperty, value); }
        }

        /// <summary>
        /// フォーカスが当たっている部分の背景色
        /// </summary>
        public Brush EyeGazeFocusBackground
        {
            get { return (Brush)GetValue(EyeGazeFocusBackgroundProperty); }
            set { SetValue(EyeGazeFocusBackgroundProperty, value); }
        }

        /// <summary>
        /// フォーカスのカーソルが乗ったときにキー領域外に表示される枠線の色
        /// </summary>
        public Brush PointerOverFrameBrush
        {
            get { return (Brush)GetValue(PointerOverFrameBrushProperty); }
            set { SetValue(PointerOverFrameBrushProperty, value); }
        }

        /// <summary>
        /// フォーカス継続中のカーソルを中心にしたアニメーション表示の色(最外周)
        /// </summary>
        public Color PointerOverColor1
        {
            get { return (Color)GetValue(PointerOverColor1Property); }
            set { SetValue(PointerOverColor1Property, value); }
        }
        /// <summary>
        /// フォーカス継続中のカーソルを中心にしたアニメーション表示の色(中)
        /// </summary>
        public Color PointerOverColor2
        {
            get { return (Color)GetValue(PointerOverColor2Property); }
            set { SetValue(PointerOverColor2Property, value); }
        }
        /// <summary>
        /// フォーカス継続中のカーソルを中心にしたアニメーション表示の色（最内周）
        /// </summary>
        public Color PointerOverColor3
        {
            get { return (Color)GetValue(PointerOverColor3Property); }
            set { SetValue(PointerOverColor3Property, value); }
        }

        /// <summary>
        /// スクリーン上の領域
        /// </summary>
        public Rect ScreenBounds
        {
            get
            {
                try
                {
                    // The nearest Window ancestor found by MiscHelper.FindVisualParent supplies
                    // both the transform target and the PointToScreen conversion.
                    var parentWindow = MiscHelper.FindVisualParent<Window>(this);
                    if (parentWindow != null)
                    {
                        // The control's own 0,0 and render size, converted to device pixels, are
                        // mapped into window coordinates first, so any layout or render transforms
                        // between the control and the window are applied to both position and size.
                        var size = MiscHelper.TransformToDevice(new Point(this.RenderSize.Width, this.RenderSize.Height));
                        // TransformBounds returns the axis-aligned box of the transformed
                        // rectangle. With only a ScaleTransform of 2 between this control and the
                        // window, a size of 50x20 passed in becomes a 100x40 box.
                        var parentbounds = this.TransformToAncestor(parentWindow).TransformBounds(new Rect(0, 0, size.X, size.Y));

                        // The top-left corner goes through PointToScreen, which applies the window
                        // offset and DPI scaling.
                        var dpiFixedLoc = parentWindow.PointToScreen(parentbounds.Location);

                        // Replacing X and Y leaves Width and Height untouched, so the rectangle's
                        // size still comes from the transform step above.
                        parentbounds.X = dpiFixedLoc.X;
                        parentbounds.Y = dpiFixedLoc.Y;
                        return parentbounds;
                    }
                    else
                    {
                        // With no Window ancestor, only the origin is mapped to the screen.
                        // RenderSize is used unconverted, and no ancestor transform affects the
                        // size.
                        return new Rect(this.PointToScreen(new Point(0, 0)), this.RenderSize);
                    }
                }
                catch (System.Exception)
                {
                    // Failures such as the InvalidOperationException from PointToScreen, when the
                    // control is not connected to a PresentationSource, return Rect.Empty instead
                    // of propagating.
                    return Rect.Empty;
                }
            }
        }

        /// <summary>
        /// フォーカスが当たっていることを示す領域
        /// </summary>
        public Rect GazeFocusScreenBounds
        {
            get
            {
                try
                {
                    // The part named gazeFocus is searched for on every read. When
                    // MiscHelper.FindVisualChild finds none, the result is the whole button's
                    // ScreenBounds.
                    var gzFocus = MiscHelper.FindVisualChild<Control>(this, "gazeFocus");
                    if (gzFocus != null)
                    {
                        var parentWindow = MiscHelper.FindVisualParent<Window>(this);
                        if (parentWindow != null)
                        {
                            // The size is converted to device pixels before the transform to the
                            // window, as in ScreenBounds. At a 1.5 scale factor, a 40x20 part
                            // would become 60x30 here.
                            var gzFocusSize = MiscHelper.TransformToDevice(new Point(gzFocus.RenderSize.Width, gzFocus.RenderSize.Height));

                            var gzFocusbounds = gzFocus.TransformToAncestor(parentWindow).TransformBounds(new Rect(0, 0, gzFocusSize.X, gzFocusSize.Y));

                            var dpiFixedLoc = parentWindow.PointToScreen(gzFocusbounds.Location);

                            gzFocusbounds.X = dpiFixedLoc.X;
                            gzFocusbounds.Y = dpiFixedLoc.Y;
                            return gzFocusbounds;
                        }
                        else
                        {
                            // Without a window, the part's origin is mapped to the screen directly
                            // and its RenderSize is kept as is.
                            return new Rect(gzFocus.PointToScreen(new Point(0, 0)), gzFocus.RenderSize);
                        }
                    }
                    else
                    {
                        // Falling back to ScreenBounds means a missing part gives the same kinds
                        // of result as the whole-control property, including Rect.Empty when
                        // mapping fails.
                        return this.ScreenBounds;
                    }
                }
                catch (System.Exception)
                {
                    return Rect.Empty;
                }
            }
        }

        public bool CanClick { get; set; }

        #endregion

        #region Event

        public event RoutedEventHandler EyeGezeClick
        {
            // Handlers attach under EyeGazeButton's click identifier, which AddOwner made the same
            // object as this type's EyeGezeClickEvent.
            add { this.AddHandler(EyeGazeButton.EyeGezeClickEvent, value); }
            remove { this.RemoveHandler(EyeGazeButton.EyeGezeClickEvent, value); }
        }

        /// <summary>
        /// Raises only the routed event, with this control as source. It does not set IsChecked, so
        /// other radio buttons in the same group are not unchecked by this call.
        /// </summary>
        public void OnEyeGezeClick()
        {
            var newEventArgs = new RoutedEventArgs(EyeGazeButton.EyeGezeClickEvent);
            this.RaiseEvent(newEventArgs);
        }

        public event RoutedEventHandler GotEyeGazeFocus
        {
            add { this.AddHandler(EyeGazeButton.GotEyeGazeFocusEvent, value); }
            remove { this.RemoveHandler(EyeGazeButton.GotEyeGazeFocusEvent, value); }
        }

        /// <summary>
        /// Private and reached only from the change callback when IsEyeGazeFocused becomes true.
        /// </summary>
        private void OnGotEyeGazeFocus()
        {
            var newEventArgs = new RoutedEventArgs(EyeGazeButton.GotEyeGazeFocusEvent);
            this.RaiseEvent(newEventArgs);
        }

        public event RoutedEventHandler LostEyeGazeFocus
        {
            add { this.AddHandler(EyeGazeButton.LostEyeGazeFocusEvent, value); }
            remove { this.RemoveHandler(EyeGazeButton.LostEyeGazeFocusEvent, value); }
        }

        /// <summary>
        /// Reached only from the change callback when IsEyeGazeFocused becomes false.
        /// </summary>
        private void OnLostEyeGazeFocus()
        {
            var newEventArgs = new RoutedEventArgs(EyeGazeButton.LostEyeGazeFocusEvent);
            this.RaiseEvent(newEventArgs);
        }
        #endregion
    }
}
