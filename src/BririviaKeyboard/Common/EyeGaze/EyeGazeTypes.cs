/*
 * Shared vocabulary of the eye gaze layer: device and connection enums, click buttons and modes,
 * the raw and recording sample shapes, and the contracts that controls, windows and providers
 * implement. Device clients produce EyeData. GazePointAverager queues the valid samples and drops
 * them all on an invalid one. The recording path fills EyeDetailData with nullable fields, so a
 * missing gaze, fixation or eye stays distinguishable from a zero coordinate. ExpandData carries
 * what GazeOverlayWindow needs to draw the magnifier, sized as ScreenBounds times Rate and centred
 * on ExpandCenter.
 */
using System.Collections.Generic;
using System.Windows;

namespace Bririvia.Keyboard.Common.EyeGaze
{
    /// <summary>
    /// 視線入力デバイスの種類です。None はつながっているデバイスを順に探します。
    /// </summary>
    public enum EyeGazeDevice
    {
        None,
        /// <summary>
        /// EyeTribe and TM5 correspond to EyeTribeClient, which speaks JSON over TCP, and
        /// TM5Client, which pulls QuickLink2 frames.
        /// </summary>
        EyeTribe,
        TM5,
        Tobii
    }

    /// <summary>
    /// 視線入力デバイスとの接続状態です。
    /// </summary>
    public enum ConnectionStates
    {
        /// <summary>
        /// EyeTribeClient moves to Connecting right after the socket opens. It moves to Connected
        /// when the push-mode set request succeeds or trackerstate is 0, and back to Connecting for
        /// any other trackerstate. TM5Client reports Connected as soon as its frame thread starts.
        /// </summary>
        Disconnected,
        Connecting,
        Connected
    }

    /// <summary>
    /// クリックに使うマウスボタンです。
    /// </summary>
    public enum MouseButtons
    {
        None,
        Left,
        Right,
        Middle
    }

    /// <summary>
    /// クリックの種類です。
    /// </summary>
    public enum ClickModes
    {
        None,
        Click,
        DoubleClick,
        Drag,
        Scroll
    }

    /// <summary>
    /// デバイスから届いた1サンプルの視線データ（生データ）です。
    /// </summary>
    public class EyeData
    {
        /// <summary>視線位置（スクリーンのデバイスピクセル）。</summary>
        public Point GazePoint { get; set; }

        /// <summary>視線位置が有効かどうか。</summary>
        public bool IsValid { get; set; }
    }

    /// <summary>
    /// 記録用の視線の検出情報です。
    /// </summary>
    public class EyeDetailData
    {
        /// <summary>タイムスタンプ（秒）。</summary>
        public double TimeStamp { get; set; }

        /// <summary>視線位置（スクリーンのデバイスピクセル）。検出できなかったときは null。</summary>
        public Point? GazePosition { get; set; }

        /// <summary>注視点（スクリーンのデバイスピクセル）。注視していないときは null。</summary>
        public Point? FixationPoint { get; set; }

        /// <summary>目の位置。</summary>
        public EyePositionData EyePosition { get; set; }
    }

    /// <summary>
    /// カメラ画像上の両目の位置（画像に対する 0～1 の割合）とデバイスからの距離です。
    /// </summary>
    public class EyePositionData
    {
        /// <summary>左目の位置。見つからなかったときは null。</summary>
        public Point? LeftEye { get; set; }

        /// <summary>右目の位置。見つからなかったときは null。</summary>
        public Point? RightEye { get; set; }

        /// <summary>デバイスからの距離。</summary>
        public double Distance { get; set; }
    }

    /// <summary>
    /// 視線でフォーカス・クリックできるコントロールです。
    /// </summary>
    public interface IEyeGazeFocusableControl
    {
        bool IsEyeGazeFocused { get; set; }
        Rect ScreenBounds { get; }
        Rect GazeFocusScreenBounds { get; }
        bool CanClick { get; set; }
        void OnEyeGezeClick();
    }

    /// <summary>
    /// 視線クリックを受けるウィンドウです。
    /// </summary>
    public interface IEyeGazeClickable
    {
        bool CanClick(Point point, bool isScrollMode);
        bool CanInvokeClick(Point point, bool isScrollMode);
        IEyeGazeFocusableControl GetFocusableControl(Point point);
        void InvokeClick(MouseButtons button, ClickModes clickMode, Point point);
    }

    /// <summary>
    /// クリックのボタンとモードを位置に応じて置き換えます。
    /// </summary>
    public interface IClickModeOverrider
    {
        /// <summary>
        /// Both arguments are passed by reference so an implementation can replace the button and
        /// the mode for a given point; any argument it leaves unassigned keeps the caller's value.
        /// </summary>
        void OverrideClickMode(ref MouseButtons button, ref ClickModes clickMode, Point point);
    }

    /// <summary>
    /// 拡大ビュー（虫眼鏡）のデータを提供します。
    /// </summary>
    public interface IExpandDataProvider
    {
        bool CanExpand(Point point);
        ExpandData ProvideExpandData(Point point);
        /// <summary>
        /// ExpandData.Provider records which provider built a given ExpandData, so this can be
        /// called on the same provider that returned it from ProvideExpandData.
        /// </summary>
        void DisposeExpandData(ExpandData data);
    }

    /// <summary>
    /// 平滑化した視線位置を受け取ります。
    /// </summary>
    public interface IEyeGazePointListener
    {
        /// <summary>
        /// 視線入力が有効な間、UI スレッドで呼ばれます。
        /// </summary>
        /// <param name="screenPoint">視線位置（スクリーンのデバイスピクセル）。</param>
        void OnEyeGazePoint(Point screenPoint);
    }

    /// <summary>
    /// 拡大ビューのデータです。
    /// </summary>
    public class ExpandData
    {
        /// <summary>拡大表示をやめる要素だったとき true。</summary>
        public bool Cancel { get; set; }

        /// <summary>拡大率。</summary>
        public double Rate { get; set; }

        /// <summary>拡大する範囲（スクリーンのデバイスピクセル）。</summary>
        public Rect ScreenBounds { get; set; }

        /// <summary>拡大表示する要素。</summary>
        public FrameworkElement ExpandViewElement { get; set; }

        /// <summary>拡大の中心（スクリーン座標）。</summary>
        public Point ExpandCenter { get; set; }

        /// <summary>拡大要素が IEyeGazeFocusableControl かどうか。</summary>
        public bool IsEyeGazeFocusableData { get; set; }

        /// <summary>拡大要素から元の要素への対応。</summary>
        public IDictionary<FrameworkElement, FrameworkElement> ExpandElementDictionary { get; set; }

        /// <summary>データを提供したもの。</summary>
        public IExpandDataProvider Provider { get; set; }
    }
}
