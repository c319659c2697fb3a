namespace Bririvia.Data.Keyboard
{
    /// <summary>
    /// スキャン入力の繰り返しモード。
    /// </summary>
    public enum ScanRepeatInputModes
    {
        Executing
    }
}
