namespace Bririvia.Data.Keyboard
{
    /// <summary>
    /// ゲームキーの操作モード。Auto は一定時間押し、Manual は視線が外れるまで押し続けます。
    /// </summary>
    public enum GameKeyOperationModes
    {
        Auto,
        Manual
    }
}
