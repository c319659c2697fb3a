/*
 * Gives a WPF check box the same eye-gaze focus, click and screen-bounds behaviour as
 * EyeGazeButton, plus five brushes for painting the check mark. Most properties and all three
 * routed events are not registered anew but borrowed from EyeGazeButton with AddOwner, which
 * returns the very same identifiers, so a style trigger or handler written for IsEyeGazeFocused or
 * GotEyeGazeFocus applies to either control. Changing IsEyeGazeFocused raises the focus events
 * through this type's own callback. The two bounds properties locate the control or its gazeFocus
 * part on screen and give Rect.Empty on failure.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Bririvia.Keyboard.Common.EyeGaze
{
    public class EyeGazeCheckBox : CheckBox, IEyeGazeFocusableControl
    {
        /// <summary>
        /// Nine of these identifiers are the EyeGazeButton instances returned by AddOwner; only the
        /// five check-mark brushes are registered here.
        /// </summary>
        public static DependencyProperty IsEyeGazeFocusedProperty;
        public static DependencyProperty EyeGazeFocusStyleProperty;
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

        public static RoutedEvent EyeGezeClickEvent;
        public static RoutedEvent GotEyeGazeFocusEvent;
        public static RoutedEvent LostEyeGazeFocusEvent;

        /// <summary>
        /// Reading EyeGazeButton's static fields here makes C# run EyeGazeButton's static
        /// constructor first, so no identifier passed to AddOwner is still null.
        /// </summary>
        static EyeGazeCheckBox()
        {
            EyeGazeFocusStyleProperty = EyeGazeButton.EyeGazeFocusStyleProperty.AddOwner(typeof(EyeGazeCheckBox));
            // This is the only borrowed property given new metadata: the button's callback casts
            // to EyeGazeButton, so the check box supplies its own callback and keeps the default
            // of false.
            IsEyeGazeFocusedProperty = EyeGazeButton.IsEyeGazeFocusedProperty.AddOwner(typeof(EyeGazeCheckBox), new PropertyMetadata(false, DependencyProperty_PropertyChanged));

            // The five mark brushes default to null, so anything bound to them paints nothing
            // until a style or local value supplies a brush.
            CheckedBackgroundProperty = DependencyProperty.Register("CheckedBackground",
                typeof(Brush), typeof(EyeGazeCheckBox), new PropertyMetadata(null));

            UncheckedMarkBorderBrushProperty = DependencyProperty.Register("UncheckedMarkBorderBrush",
                typeof(Brush), typeof(EyeGazeCheckBox), new PropertyMetadata(null));

            UncheckedMarkBrushProperty = DependencyProperty.Register("UncheckedMarkBrush",
                typeof(Brush), typeof(EyeGazeCheckBox), new PropertyMetadata(null));

            CheckedMarkBorderBrushProperty = DependencyProperty.Register("CheckedMarkBorderBrush",
                typeof(Brush), typeof(EyeGazeCheckBox), new PropertyMetadata(null));

            CheckedMarkBrushProperty = DependencyProperty.Register("CheckedMarkBrush",
                typeof(Brush), typeof(EyeGazeCheckBox), new PropertyMetadata(null));

            // These borrowed properties get no new metadata, so no change callback runs for them
            // on the check box.
            EyeGazeFocusBrushProperty = EyeGazeButton.EyeGazeFocusBrushProperty.AddOwner(typeof(EyeGazeCheckBox));
            EyeGazeFocusForegroundProperty = EyeGazeButton.EyeGazeFocusForegroundProperty.AddOwner(typeof(EyeGazeCheckBox));
            EyeGazeFocusBackgroundProperty = EyeGazeButton.EyeGazeFocusBackgroundProperty.AddOwner(typeof(EyeGazeCheckBox));
            PointerOverFrameBrushProperty = EyeGazeButton.PointerOverFrameBrushProperty.AddOwner(typeof(EyeGazeCheckBox));
            PointerOverColor1Property = EyeGazeButton.PointerOverColor1Property.AddOwner(typeof(EyeGazeCheckBox));
            PointerOverColor2Property = EyeGazeButton.PointerOverColor2Property.AddOwner(typeof(EyeGazeCheckBox));
            PointerOverColor3Property = EyeGazeButton.PointerOverColor3Property.AddOwner(typeof(EyeGazeCheckBox));

            // AddOwner on a routed event also returns the same RoutedEvent, so handlers registered
            // for the button's events match here, and routing stays Direct.
            EyeGezeClickEvent = EyeGazeButton.EyeGezeClickEvent.AddOwner(typeof(EyeGazeCheckBox));
            GotEyeGazeFocusEvent = EyeGazeButton.GotEyeGazeFocusEvent.AddOwner(typeof(EyeGazeCheckBox));
            LostEyeGazeFocusEvent = EyeGazeButton.LostEyeGazeFocusEvent.AddOwner(typeof(EyeGazeCheckBox));
        }

        public EyeGazeCheckBox()
        {
            // Every new check box starts clickable; CanClick can be set from code or XAML but, as
            // a CLR property, cannot be bound.
            CanClick = true;
        }

        /// <summary>
        /// Runs only on an actual change: false to true raises GotEyeGazeFocus, true to false
        /// raises LostEyeGazeFocus, and setting the same value again raises nothing.
        /// </summary>
        static void DependencyProperty_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This identifier is the same object as EyeGazeButton's, so the comparison matches
            // changes made through either class's field.
            if (e.Property == IsEyeGazeFocusedProperty)
            {
                if ((bool)e.NewValue)
                {
                    ((EyeGazeCheckBox)d).OnGotEyeGazeFocus();
                }
                else
                {
                    ((EyeGazeCheckBox)d).OnLostEyeGazeFocus();
                }
            }
        }

        public Style EyeGazeFocusStyle
        {
            get { return (Style)GetValue(EyeGazeFocusStyleProperty); }
            set { SetValue(EyeGazeFocusStyleProperty, value); }
        }

        /// <summary>
        /// Setting this is the only route to the two focus events, because the methods that raise
        /// them are private.
        /// </summary>
        public bool IsEyeGazeFocused
        {
            get { return (bool)GetValue(IsEyeGazeFocusedProperty); }
            set { SetValue(IsEyeGazeFocusedProperty, value); }
        }

        /// <summary>
        /// These brushes only hold values; how they paint is decided by the template that binds to
        /// them.
        /// </summary>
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

        public Rect ScreenBounds
        {
            get
            {
                try
                {
                    Window parent = MiscHelper.FindVisualParent<Window>(this);
                    if (parent != null)
                    {
                        // Window-relative bounds include intermediate transforms. The size is
                        // converted to device pixels first, and the origin to screen.
                        var size = MiscHelper.TransformToDevice(new Point(RenderSize.Width, RenderSize.Height));
                        // If an enclosing panel has a ScaleTransform of 0.5, a rectangle 80 wide
                        // comes back 40 wide; a rotation enlarges the box to enclose the turned
                        // corners.
                        var r = this.TransformToAncestor(parent).TransformBounds(new Rect(0, 0, size.X, size.Y));
                        // Only the window-relative top-left goes through PointToScreen; the width
                        // and height from TransformBounds are kept.
                        var pos = parent.PointToScreen(r.Location);
                        r.X = pos.X;
                        r.Y = pos.Y;
                        return r;
                    }
                    else
                    {
                        // With no Window found, the control's own origin is mapped to screen and
                        // paired with its unconverted RenderSize.
                        return new Rect(PointToScreen(new Point(0, 0)), RenderSize);
                    }
                }
                catch (Exception)
                {
                    // A check box not yet shown, or removed from its window, makes PointToScreen
                    // or TransformToAncestor throw; each such failure comes back as Rect.Empty
                    // rather than as an exception.
                    return Rect.Empty;
                }
            }
        }

        public Rect GazeFocusScreenBounds
        {
            get
            {
                try
                {
                    // A descendant Control named gazeFocus narrows the reported area to that part;
                    // if there is no such part, the whole control is reported.
                    var control = MiscHelper.FindVisualChild<Control>(this, "gazeFocus");
                    if (control != null)
                    {
                        var parent = MiscHelper.FindVisualParent<Window>(this);
                        if (parent != null)
                        {
                            var pDev = MiscHelper.TransformToDevice(new Point(control.RenderSize.Width, control.RenderSize.Height));
                            // Transforming from the part itself includes its offset inside the
                            // check box as well as the check box's position in the window.
                            var r = control.TransformToAncestor(parent).TransformBounds(new Rect(0, 0, pDev.X, pDev.Y));
                            var pos = parent.PointToScreen(r.Location);
                            r.X = pos.X;
                            r.Y = pos.Y;
                            return r;
                        }
                        else
                        {
                            return new Rect(control.PointToScreen(new Point(0, 0)), control.RenderSize);
                        }
                    }
                    else
                    {
                        // Falls back to the whole check box, whose getter handles its own
                        // exceptions.
                        return ScreenBounds;
                    }
                }
                catch (Exception)
                {
                    return Rect.Empty;
                }
            }
        }

        public bool CanClick { set; get; }

        public event RoutedEventHandler EyeGezeClick
        {
            add { AddHandler(EyeGezeClickEvent, value); }
            remove { RemoveHandler(EyeGezeClickEvent, value); }
        }

        /// <summary>
        /// Public entry point for gaze input to report a click; it raises only the direct routed
        /// event and does not itself change IsChecked.
        /// </summary>
        public void OnEyeGezeClick()
        {
            RoutedEventArgs args = new RoutedEventArgs(EyeGezeClickEvent);
            RaiseEvent(args);
        }

        public event RoutedEventHandler GotEyeGazeFocus
        {
            add { AddHandler(GotEyeGazeFocusEvent, value); }
            remove { RemoveHandler(GotEyeGazeFocusEvent, value); }
        }

        /// <summary>
        /// Raised only from the IsEyeGazeFocused change callback, never directly by callers.
        /// </summary>
        void OnGotEyeGazeFocus()
        {
            RoutedEventArgs args = new RoutedEventArgs(GotEyeGazeFocusEvent);
            RaiseEvent(args);
        }

        public event RoutedEventHandler LostEyeGazeFocus
        {
            add { AddHandler(LostEyeGazeFocusEvent, value); }
            remove { RemoveHandler(LostEyeGazeFocusEvent, value); }
        }

        void OnLostEyeGazeFocus()
        {
            RoutedEventArgs args = new RoutedEventArgs(LostEyeGazeFocusEvent);
            RaiseEvent(args);
        }
    }
}
