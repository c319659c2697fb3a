/*
 * Supplies the local named-pipe endpoint addresses for the game's WCF services. Each absolute
 * address joins the shared base address and a service's relative address with a slash. All members
 * are static getters, so every caller reads the same values.
 */
namespace Bririvia.Game
{
    /// <summary>
    /// このゲームWCFサービスのアドレスを保持する静的クラスです．
    /// </summary>
    internal static class BriviLioWCFServiceAddress
    {
        /// <summary>
        /// ベースアドレス
        /// </summary>
        private static string s_baseAddress = "net.pipe://localhost/LansaRia";

        /// <summary>
        /// WCFサービスのインスタンスを提供するエンドポイントアドレス
        /// </summary>
        private static string s_serviceAddress = "";
        /// <summary>
        /// 操作記録サービスのインスタンスを提供するエンドポイントアドレス
        /// </summary>
        private static string s_controllerInputRecordingServiceAddress = "ControllerRecording";

        /// <summary>
        /// ベースアドレスを取得します．
        /// </summary>
        public static string BaseAddress
        {
            // The net.pipe scheme with localhost means these endpoints are reachable only through
            // named pipes on the same machine.
            get { return s_baseAddress; }
        }

        /// <summary>
        /// WCFサービスのアドレスを取得します．
        /// </summary>
        public static string ServiceAddress
        {
            get { return s_serviceAddress; }
        }

        /// <summary>
        /// 操作記録サービスのアドレスを取得します．
        /// </summary>
        public static string ControllerInputRecordingServiceAddress
        {
            get { return s_controllerInputRecordingServiceAddress; }
        }

        /// <summary>
        /// ServiceAddressの絶対パスを取得します．
        /// </summary>
        public static string AbsoluteAddress
        {
            // The result is recomputed on each read rather than cached.
            get { return s_baseAddress + "/" + s_serviceAddress; }
        }

        /// <summary>
        /// ControllerInputRecordingServiceAddressの絶対パスを取得します．
        /// </summary>
        public static string AbsoluteControllerInputRecordingServiceAddress
        {
            get { return s_baseAddress + "/" + s_controllerInputRecordingServiceAddress; }
        }
    }
}
