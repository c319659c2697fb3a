/*
 * Defines a WPF button that can be focused and clicked by eye gaze as well as by normal input,
 * plus a small event-args type carrying one flag. The static constructor registers the styling
 * properties and three routed events. Changing IsEyeGazeFocused runs a change callback, which
 * raises GotEyeGazeFocus or LostEyeGazeFocus on that instance. OnEyeGezeClick raises the click
 * event on demand. ScreenBounds and GazeFocusScreenBounds report where the control, or its part
 * named gazeFocus, sits on screen, and give Rect.Empty when that cannot be worked out.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Bririvia.Keyboard.Common.EyeGaze
{
    /// <summary>
    /// Carries one flag fixed at construction; the private setter keeps handlers from changing it.
    /// </summary>
    internal class EyeOpenCloseStateChagedEventArgs : EventArgs
    {
        public EyeOpenCloseStateChagedEventArgs(bool isEyeOpenning)
        {
            IsEyeOpenning = isEyeOpenning;
        }

        public bool IsEyeOpenning { get; private set; }
    }

    public class EyeGazeButton : Button, IEyeGazeFocusableControl
    {
        /// <summary>
        /// EyeGazeCheckBox reuses these same identifier instances through AddOwner, so they are
        /// filled once in the static constructor.
        /// </summary>
        public static DependencyProperty IsEyeGazeFocusedProperty;
        public static DependencyProperty EyeGazeFocusStyleProperty;
        public static DependencyProperty EyeGazeFocusBrushProperty;
        public static DependencyProperty EyeGazeFocusForegroundProperty;
        public static DependencyProperty EyeGazeFocusBackgroundProperty;
        public static DependencyProperty PointerOverFrameBrushProperty;
        public static DependencyProperty PointerOverColor1Property;
        public static DependencyProperty PointerOverColor2Property;
        public static DependencyProperty PointerOverColor3Property;

        /// <summary>
        /// All three events use Direct routing, so they reach only handlers attached to the control
        /// that raises them and never bubble to ancestors.
        /// </summary>
        public static RoutedEvent EyeGezeClickEvent;
        public static RoutedEvent GotEyeGazeFocusEvent;
        public static RoutedEvent LostEyeGazeFocusEvent;

        /// <summary>
        /// EyeGazeCheckBox's static constructor reads these static fields, and C# runs this
        /// constructor before that first read, so the identifiers are already set when AddOwner is
        /// called on them.
        /// </summary>
        static EyeGazeButton()
        {
            EyeGazeFocusStyleProperty = DependencyProperty.Register("EyeGazeFocusStyle",
                typeof(Style), typeof(EyeGazeButton), new PropertyMetadata(null));

            // This is the only property here with a change callback; its default of false means a
            // new button starts without gaze focus and raises nothing until first set to true.
            IsEyeGazeFocusedProperty = DependencyProperty.Register("IsEyeGazeFocused",
                typeof(bool), typeof(EyeGazeButton), new PropertyMetadata(false, DependencyProperty_PropertyChanged));

            // Unless a style or local value overrides them, the focus foreground is white, the
            // focus background transparent and the focus brush red.
            EyeGazeFocusForegroundProperty = DependencyProperty.Register("EyeGazeFocusForeground",
                typeof(Brush), typeof(EyeGazeButton), new PropertyMetadata(Brushes.White));

            EyeGazeFocusBackgroundProperty = DependencyProperty.Register("EyeGazeFocusBackground",
                typeof(Brush), typeof(EyeGazeButton), new PropertyMetadata(Brushes.Transparent));

            EyeGazeFocusBrushProperty = DependencyProperty.Register("EyeGazeFocusBrush",
                typeof(Brush), typeof(EyeGazeButton), new PropertyMetadata(Brushes.Red));

            PointerOverFrameBrushProperty = DependencyProperty.Register("PointerOverFrameBrush",
                typeof(Brush), typeof(EyeGazeButton), new PropertyMetadata(Brushes.White));

            PointerOverColor1Property = DependencyProperty.Register("PointerOverColor1",
                typeof(Color), typeof(EyeGazeButton), new PropertyMetadata(Colors.White));

            PointerOverColor2Property = DependencyProperty.Register("PointerOverColor2",
                typeof(Color), typeof(EyeGazeButton), new PropertyMetadata(Colors.Transparent));

            PointerOverColor3Property = DependencyProperty.Register("PointerOverColor3",
                typeof(Color), typeof(EyeGazeButton), new PropertyMetadata(Colors.Transparent));

            EyeGezeClickEvent = EventManager.RegisterRoutedEvent("EyeGezeClick",
                RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(EyeGazeButton));

            GotEyeGazeFocusEvent = EventManager.RegisterRoutedEvent("GotEyeGazeFocus",
                RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(EyeGazeButton));

            LostEyeGazeFocusEvent = EventManager.RegisterRoutedEvent("LostEyeGazeFocus",
                RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(EyeGazeButton));
        }

        public EyeGazeButton()
        {
            // Each new instance starts clickable; as a plain CLR property, CanClick cannot be a
            // binding target or be set by a style.
            CanClick = true;
        }

        /// <summary>
        /// WPF calls this only when the effective value changes, so setting IsEyeGazeFocused to
        /// true twice raises GotEyeGazeFocus once; true then false raises Got then Lost.
        /// </summary>
        static void DependencyProperty_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The property test guards the cast and the bool unboxing below.
            if (e.Property == IsEyeGazeFocusedProperty)
            {
                if ((bool)e.NewValue)
                {
                    ((EyeGazeButton)d).OnGotEyeGazeFocus();
                }
                else
                {
                    ((EyeGazeButton)d).OnLostEyeGazeFocus();
                }
            }
        }

        public Style EyeGazeFocusStyle
        {
            get { return (Style)GetValue(EyeGazeFocusStyleProperty); }
            set { SetValue(EyeGazeFocusStyleProperty, value); }
        }

        public bool IsEyeGazeFocused
        {
            get { return (bool)GetValue(IsEyeGazeFocusedProperty); }
            set { SetValue(IsEyeGazeFocusedProperty, value); }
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

        public Brush EyeGazeFocusBrush
        {
            get { return (Brush)GetValue(EyeGazeFocusBrushProperty); }
            set { SetValue(EyeGazeFocusBrushProperty, value); }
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

        /// <summary>
        /// Reads layout state on every access; before layout has run, RenderSize is zero and so is
        /// the reported size.
        /// </summary>
        public Rect ScreenBounds
        {
            get
            {
                try
                {
                    Window parent = MiscHelper.FindVisualParent<Window>(this);
                    if (parent != null)
                    {
                        // The control is first mapped into window coordinates, so that layout and
                        // render transforms between it and the window are included. The size is
                        // converted to device pixels first, as GazeFocusScreenBounds does, and the
                        // top-left corner is then converted to screen.
                        var size = MiscHelper.TransformToDevice(new Point(RenderSize.Width, RenderSize.Height));
                        // TransformBounds returns the axis-aligned box around the transformed
                        // rectangle, so a 100 by 40 rectangle under a 2x scale becomes 200 by 80,
                        // and a rotation enlarges the box to enclose the turned corners.
                        var r = this.TransformToAncestor(parent).TransformBounds(new Rect(0, 0, size.X, size.Y));
                        // Only the location goes to screen coordinates; width and height stay as
                        // computed. Rect is a struct, so setting X and Y edits this local copy.
                        var pos = parent.PointToScreen(r.Location);
                        r.X = pos.X;
                        r.Y = pos.Y;
                        return r;
                    }
                    else
                    {
                        return new Rect(PointToScreen(new Point(0, 0)), RenderSize);
                    }
                }
                catch (Exception)
                {
                    // PointToScreen throws when the control has no presentation source, and
                    // TransformToAncestor throws when the Window is not an ancestor; any such
                    // failure yields Rect.Empty, which callers test with IsEmpty.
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
                    // A descendant Control named gazeFocus lets a template mark a region smaller
                    // than the whole button as the gaze target.
                    var control = MiscHelper.FindVisualChild<Control>(this, "gazeFocus");
                    if (control != null)
                    {
                        var parent = MiscHelper.FindVisualParent<Window>(this);
                        if (parent != null)
                        {
                            var pDev = MiscHelper.TransformToDevice(new Point(control.RenderSize.Width, control.RenderSize.Height));
                            // Transforming from the part itself picks up its offset inside the
                            // button as well as the button's place in the window.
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
                        // Without a gazeFocus part the whole control is used; ScreenBounds catches
                        // its own failures and also returns Rect.Empty.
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
        /// Public so gaze code can trigger a click; RaiseEvent sets the args' Source to this
        /// control, and with Direct routing only handlers on this instance run.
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
        /// Private, so the change callback on IsEyeGazeFocused is the only way this event is
        /// raised.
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
