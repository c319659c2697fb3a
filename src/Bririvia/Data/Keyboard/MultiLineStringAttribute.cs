/*
 * Data-free marker for properties holding multi-line text; one per property, inherited by
 * overrides.
 */
using System;

namespace Bririvia.Data.Keyboard
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class MultiLineStringAttribute : Attribute
    {
        public MultiLineStringAttribute()
        {
        }
    }
}
