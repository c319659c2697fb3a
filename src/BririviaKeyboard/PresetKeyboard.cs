namespace Bririvia.Keyboard
{
    /// <summary>
    /// アプリケーションに組み込まれたプリセットキーボード
    /// </summary>
    public class PresetKeyboard
    {
        /// <summary>表示名</summary>
        public string DisplayName { get; set; }

        /// <summary>リソースのパス (例: /GamePad/SwitchPad.keyboard)</summary>
        public string ResourceUri { get; set; }
    }
}
