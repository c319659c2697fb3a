namespace Bririvia.Data.Keyboard
{
    /// <summary>
    /// キーレイアウトの種類。
    /// </summary>
    public enum KeyLayoutTypes
    {
        Other
    }
}
