namespace Bririvia.Data.Keyboard
{
    /// <summary>
    /// キーで使える入力方法。
    /// </summary>
    public enum AvailableInputModes
    {
        All
    }
}
