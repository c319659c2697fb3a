/*
 * Names four grid selection modes: rows or columns, each plain or for insertion.
 */
namespace Bririvia.KeyboardEditor
{
    /// <summary>
    /// Grid列、行選択モード
    /// </summary>
    public enum GridColumnRowSelectionModes
    {
        SelectRow,
        SelectInsertionRow,
        SelectColumn,
        SelectInsertionColumn,
    }
}
