/*
 * Flags for the file kinds a picker lists; AllFiles, being zero, sets no bit.
 */
using System;

namespace Bririvia.Data.Keyboard
{
    /// <summary>
    /// ファイル選択で表示するファイルの種類。
    /// </summary>
    [Flags]
    public enum BrowsFileTypes
    {
        AllFiles = 0,
        ImageFiles = 1,
        MovieFiles = 2
    }
}
