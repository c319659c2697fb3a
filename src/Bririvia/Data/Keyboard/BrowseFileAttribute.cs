/*
 * Marks a property as a file path to browse for; FileTypes defaults to all files and combines with
 * |, as DisplayFile does.
 */
using System;

namespace Bririvia.Data.Keyboard
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class BrowseFileAttribute : Attribute
    {
        public BrowseFileAttribute()
        {
            // デフォルト値は「全てのファイル」
            FileTypes = BrowsFileTypes.AllFiles;
        }

        public BrowsFileTypes FileTypes { get; set; }
    }
}
