/*
 * Chooses one of three behaviors for a game toggle key's state.
 */
namespace Bririvia.Data.Keyboard
{
    /// <summary>
    /// ゲームトグルキーの操作モード。
    /// </summary>
    public enum GameToggleKeyOperationModes
    {
        SetOrReset,
        AlwaysChange,
        AlwaysKeep
    }
}
