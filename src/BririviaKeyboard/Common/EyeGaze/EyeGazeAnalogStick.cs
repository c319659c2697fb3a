/*
 * Provides a CheckBox-derived control that gaze-driven code can focus and click as an
 * IEyeGazeFocusableControl. The static constructor borrows properties and routed events from
 * EyeGazeButton and EyeGazeCheckBox through AddOwner: the focus, check-mark and pointer-over look
 * properties, and three routed events. Styles and handlers written against those identifiers
 * therefore reach this control as well. Setting IsEyeGazeFocused runs the change callback, which
 * raises GotEyeGazeFocus or LostEyeGazeFocus, while OnEyeGezeClick raises the click event when
 * called. ScreenBounds and GazeFocusScreenBounds map the whole control, or its template part named
 * gazeFocus, to screen coordinates and fall back to Rect.Empty when the mapping throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Bririvia.Keyboard.Common.EyeGaze
{
    public class EyeGazeAnalogStick : CheckBox, IEyeGazeFocusableControl
    {
        /// <summary>
        /// These fields are assigned once in the static constructor. Each holds the very
        /// DependencyProperty object owned by EyeGazeButton, since AddOwner returns the existing
        /// property rather than a new one.
        /// </summary>
        public static DependencyProperty IsEyeGazeFocusedProperty;
        public static DependencyProperty EyeGazeFocusStyleProperty;

        /// <summary>
        /// These come from EyeGazeCheckBox rather than EyeGazeButton. They keep that type's
        /// metadata, including its default values, because their AddOwner calls pass no metadata of
        /// their own.
        /// </summary>
        public static DependencyProperty CheckedBackgroundProperty;
        public static DependencyProperty UncheckedMarkBorderBrushProperty;
        public static DependencyProperty UncheckedMarkBrushProperty;
        public static DependencyProperty CheckedMarkBorderBrushProperty;
        public static DependencyProperty CheckedMarkBrushProperty;

        public static DependencyProperty EyeGazeFocusBrushProperty;
        public static DependencyProperty EyeGazeFocusForegroundProperty;
        public static DependencyProperty EyeGazeFocusBackgroundProperty;
        public static DependencyProperty PointerOverFrameBrushProperty;
        public static DependencyProperty PointerOverColor1Property;
        public static DependencyProperty PointerOverColor2Property;
        public static DependencyProperty PointerOverColor3Property;

        /// <summary>
        /// Unlike the fields above, these three are registered for this type alone with
        /// DependencyProperty.Register, so they are separate properties and not shared with any
        /// other control.
        /// </summary>
        public static DependencyProperty PointerXProperty;
        public static DependencyProperty PointerYProperty;
        public static DependencyProperty PointerVisibilityProperty;

        /// <summary>
        /// RoutedEvent.AddOwner also returns the same event object, so these fields and the
        /// EyeGazeButton fields used in the event accessors below name one event each.
        /// </summary>
        public static RoutedEvent EyeGezeClickEvent;
        public static RoutedEvent GotEyeGazeFocusEvent;
        public static RoutedEvent LostEyeGazeFocusEvent;

        /// <summary>
        /// Reading the EyeGazeButton and EyeGazeCheckBox static fields here runs those types'
        /// static initialization first, so their properties and events exist before AddOwner is
        /// called on them.
        /// </summary>
        static EyeGazeAnalogStick()
        {
            EyeGazeFocusStyleProperty = EyeGazeButton.EyeGazeFocusStyleProperty.AddOwner(typeof(EyeGazeAnalogStick));
            // Only this property gets new metadata for this owner: a false default and the change
            // callback, which is how focus changes turn into routed events here.
            IsEyeGazeFocusedProperty = EyeGazeButton.IsEyeGazeFocusedProperty.AddOwner(typeof(EyeGazeAnalogStick),
                new PropertyMetadata(false, DependencyProperty_PropertyChanged));

            CheckedBackgroundProperty = EyeGazeCheckBox.CheckedBackgroundProperty.AddOwner(typeof(EyeGazeAnalogStick));
            UncheckedMarkBorderBrushProperty = EyeGazeCheckBox.UncheckedMarkBorderBrushProperty.AddOwner(typeof(EyeGazeAnalogStick));
            UncheckedMarkBrushProperty = EyeGazeCheckBox.UncheckedMarkBrushProperty.AddOwner(typeof(EyeGazeAnalogStick));
            CheckedMarkBorderBrushProperty = EyeGazeCheckBox.CheckedMarkBorderBrushProperty.AddOwner(typeof(EyeGazeAnalogStick));
            CheckedMarkBrushProperty = EyeGazeCheckBox.CheckedMarkBrushProperty.AddOwner(typeof(EyeGazeAnalogStick));

            EyeGazeFocusBrushProperty = EyeGazeButton.EyeGazeFocusBrushProperty.AddOwner(typeof(EyeGazeAnalogStick));
            EyeGazeFocusForegroundProperty = EyeGazeButton.EyeGazeFocusForegroundProperty.AddOwner(typeof(EyeGazeAnalogStick));
            EyeGazeFocusBackgroundProperty = EyeGazeButton.EyeGazeFocusBackgroundProperty.AddOwner(typeof(EyeGazeAnalogStick));
            PointerOverFrameBrushProperty = EyeGazeButton.PointerOverFrameBrushProperty.AddOwner(typeof(EyeGazeAnalogStick));
            PointerOverColor1Property = EyeGazeButton.PointerOverColor1Property.AddOwner(typeof(EyeGazeAnalogStick));
            PointerOverColor2Property = EyeGazeButton.PointerOverColor2Property.AddOwner(typeof(EyeGazeAnalogStick));
            PointerOverColor3Property = EyeGazeButton.PointerOverColor3Property.AddOwner(typeof(EyeGazeAnalogStick));

            // The default is cast to double because a boxed int 0 would not match the registered
            // double type, and Register would then throw ArgumentException.
            PointerXProperty = DependencyProperty.Register("PointerX", typeof(double), typeof(EyeGazeAnalogStick), new PropertyMetadata((double)0));
            PointerYProperty = DependencyProperty.Register("PointerY", typeof(double), typeof(EyeGazeAnalogStick), new PropertyMetadata((double)0));
            PointerVisibilityProperty = DependencyProperty.Register("PointerVisibility", typeof(Visibility), typeof(EyeGazeAnalogStick), new PropertyMetadata(Visibility.Collapsed));


            EyeGezeClickEvent = EyeGazeButton.EyeGezeClickEvent.AddOwner(typeof(EyeGazeAnalogStick));
            GotEyeGazeFocusEvent = EyeGazeButton.GotEyeGazeFocusEvent.AddOwner(typeof(EyeGazeAnalogStick));
            LostEyeGazeFocusEvent = EyeGazeButton.LostEyeGazeFocusEvent.AddOwner(typeof(EyeGazeAnalogStick));
        }

        public EyeGazeAnalogStick()
        {
            // CanClick is a plain CLR property, not a dependency property, so a style setter or a
            // binding cannot target it. It starts as true for each new instance.
            this.CanClick = true;
        }

        private static void DependencyProperty_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only through IsEyeGazeFocusedProperty, and it still
            // checks e.Property before acting. The cast of d holds because the metadata belongs to
            // this owner type and its subclasses.
            if (e.Property == EyeGazeAnalogStick.IsEyeGazeFocusedProperty)
            {
                // WPF calls the callback only when the effective value changes. Setting true twice
                // raises GotEyeGazeFocus once, and going from false to true and back to false
                // raises one Got and then one Lost event.
                if ((bool)e.NewValue == true)
                {
                    ((EyeGazeAnalogStick)d).OnGotEyeGazeFocus();
                }
                else
                {
                    ((EyeGazeAnalogStick)d).OnLostEyeGazeFocus();
                }
            }
        }

        #region プロパティ

        public Style EyeGazeFocusStyle
        {
            get { return (Style)GetValue(EyeGazeFocusStyleProperty); }
            set { SetValue(EyeGazeFocusStyleProperty, value); }
        }

        /// <summary>
        /// Assigning a different value to this property is what raises the focus events: false to
        /// true raises GotEyeGazeFocus and true to false raises LostEyeGazeFocus.
        /// </summary>
        public bool IsEyeGazeFocused
        {
            get { return (bool)GetValue(IsEyeGazeFocusedProperty); }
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

        public Brush EyeGazeFocusBrush
        {
            get { return (Brush)GetValue(EyeGazeFocusBrushProperty); }
            set { SetValue(EyeGazeFocusBrushProperty, value); }
        }


        public Brush EyeGazeFocusForeground
        {
            get { return (Brush)GetValue(EyeGazeFocusForegroundProperty); }
            set { SetValue(EyeGazeFocusForegroundProperty, value); }
        }

        public Brush EyeGazeFocusBackground
        {
            get { return (Brush)GetValue(EyeGazeFocusBackgroundProperty); }
            set { SetValue(EyeGazeFocusBackgroundProperty, value); }
        }

        public Brush PointerOverFrameBrush
        {
            get { return (Brush)GetValue(PointerOverFrameBrushProperty); }
            set { SetValue(PointerOverFrameBrushProperty, value); }
        }

        public Color PointerOverColor1
        {
            get { return (Color)GetValue(PointerOverColor1Property); }
            set { SetValue(PointerOverColor1Property, value); }
        }
        public Color PointerOverColor2
        {
            get { return (Color)GetValue(PointerOverColor2Property); }
            set { SetValue(PointerOverColor2Property, value); }
        }
        public Color PointerOverColor3
        {
            get { return (Color)GetValue(PointerOverColor3Property); }
            set { SetValue(PointerOverColor3Property, value); }
        }


        public double PointerX
        {
            get { return (double)GetValue(PointerXProperty); }
            set { SetValue(PointerXProperty, value); }
        }

        public double PointerY
        {
            get { return (double)GetValue(PointerYProperty); }
            set { SetValue(PointerYProperty, value); }
        }

        public Visibility PointerVisibility
        {
            get { return (Visibility)GetValue(PointerVisibilityProperty); }
            set { SetValue(PointerVisibilityProperty, value); }
        }


        /// <summary>
        /// スクリーン上の領域
        /// </summary>
        public Rect ScreenBounds
        {
            // The getter computes a fresh rectangle from the current layout on every read, so the
            // result follows any move or resize with no caching.
            get
            {
                try
                {
                    var parentWindow = MiscHelper.FindVisualParent<Window>(this);
                    if (parentWindow != null)
                    {
                        // The transform to the window is applied first so that nested layout
                        // transforms affect both the offset and the size, which is converted to
                        // device pixels as in GazeFocusScreenBounds.
                        var size = MiscHelper.TransformToDevice(new Point(this.RenderSize.Width, this.RenderSize.Height));
                        // TransformBounds returns the axis-aligned box around the transformed
                        // rectangle, so under a rotation the width and height grow to enclose the
                        // turned control.
                        var parentbounds = this.TransformToAncestor(parentWindow).TransformBounds(new Rect(0, 0, size.X, size.Y));

                        // The location is converted to screen pixels.
                        var dpiFixedLoc = parentWindow.PointToScreen(parentbounds.Location);

                        // Only the location is replaced with the screen point; Width and Height
                        // stay as TransformBounds produced them.
                        parentbounds.X = dpiFixedLoc.X;
                        parentbounds.Y = dpiFixedLoc.Y;
                        return parentbounds;
                    }
                    else
                    {
                        // Without a Window ancestor, the origin still goes through PointToScreen.
                        // The size, however, is RenderSize as is, with no device conversion and no
                        // ancestor transform applied.
                        return new Rect(this.PointToScreen(new Point(0, 0)), this.RenderSize);
                    }
                }
                catch (System.Exception)
                {
                    // Any exception yields Rect.Empty, so callers need to check IsEmpty before
                    // using the result. One example is the InvalidOperationException that
                    // PointToScreen throws while the control is not connected to a
                    // PresentationSource.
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
                    // The template part is looked up on each read through
                    // MiscHelper.FindVisualChild with the name gazeFocus. When the helper returns
                    // null, the whole control's bounds are used instead.
                    var gzFocus = MiscHelper.FindVisualChild<Control>(this, "gazeFocus");
                    if (gzFocus != null)
                    {
                        var parentWindow = MiscHelper.FindVisualParent<Window>(this);
                        if (parentWindow != null)
                        {
                            // The size is scaled to device units before it is transformed, as in
                            // ScreenBounds. At 2x, a 30x30 part yields 60x60.
                            var gzFocusSize = MiscHelper.TransformToDevice(new Point(gzFocus.RenderSize.Width, gzFocus.RenderSize.Height));

                            var gzFocusbounds = gzFocus.TransformToAncestor(parentWindow).TransformBounds(new Rect(0, 0, gzFocusSize.X, gzFocusSize.Y));

                            var dpiFixedLoc = parentWindow.PointToScreen(gzFocusbounds.Location);

                            gzFocusbounds.X = dpiFixedLoc.X;
                            gzFocusbounds.Y = dpiFixedLoc.Y;
                            return gzFocusbounds;
                        }
                        else
                        {
                            // As in ScreenBounds, this fallback keeps the part's RenderSize
                            // unscaled and only maps its origin to the screen.
                            return new Rect(gzFocus.PointToScreen(new Point(0, 0)), gzFocus.RenderSize);
                        }
                    }
                    else
                    {
                        // Returns the whole control's bounds, so a Rect.Empty from ScreenBounds
                        // passes through unchanged.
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
            // The accessors use EyeGazeButton's identifier, which is the same object as this
            // class's EyeGezeClickEvent field after AddOwner.
            add { this.AddHandler(EyeGazeButton.EyeGezeClickEvent, value); }
            remove { this.RemoveHandler(EyeGazeButton.EyeGezeClickEvent, value); }
        }

        /// <summary>
        /// Public so outside code can raise the click. It only raises the routed event with this
        /// control as source; it does not change IsChecked or run CheckBox click handling.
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
        /// Private and called only from the change callback, so the only way to raise
        /// GotEyeGazeFocus here is to set IsEyeGazeFocused to true.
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
        /// Called from the change callback when IsEyeGazeFocused becomes false. Like
        /// OnGotEyeGazeFocus, it builds a new RoutedEventArgs for each raise.
        /// </summary>
        private void OnLostEyeGazeFocus()
        {
            var newEventArgs = new RoutedEventArgs(EyeGazeButton.LostEyeGazeFocusEvent);
            this.RaiseEvent(newEventArgs);
        }

        #endregion
    }
}
