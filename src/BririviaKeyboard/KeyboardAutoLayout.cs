/*
 * Choices for automatic keyboard placement, stored as an int in the KeyboardAutoLayout setting,
 * whose default of 2 means WorkAreaBottom.
 */
namespace Bririvia.Keyboard
{
    /// <summary>
    /// キーボードの自動配置 (KeyboardLayoutSettingManager.KeyboardAutoLayout の値)
    /// </summary>
    public enum KeyboardAutoLayout
    {
        /// <summary>最後にクリックした位置から遠い側</summary>
        Auto = 0,
        WorkAreaTop = 1,
        WorkAreaBottom = 2,
        WorkAreaLeft = 3,
        WorkAreaRight = 4
    }
}
