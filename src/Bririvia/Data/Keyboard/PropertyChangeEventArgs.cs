using System;

namespace Bririvia.Data.Keyboard
{
    public class PropertyChangeEventArgs : EventArgs
    {
        public PropertyChangeEventArgs(string name, object oldValue, object newValue)
        {
            this.Name = name;
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public string Name { get; set; }


        public object OldValue { get; set; }


        public object NewValue { get; set; }
    }
}
