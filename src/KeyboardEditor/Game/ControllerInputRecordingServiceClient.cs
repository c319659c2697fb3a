/*
 * Forwards each call unchanged over one named pipe WCF channel to the game service and returns its
 * result. The channel is created in the constructor and reused by every method, so connection or
 * service failures surface as exceptions from those calls.
 */
using System.ServiceModel;

namespace Bririvia.Game
{
    /// <summary>
    /// ゲームサービスのコントローラー入力記録機能を操作するためのクライアントクラスです。
    /// </summary>
    public class ControllerInputRecordingServiceClient
    {
        /// <summary>
        /// ゲームサービスとの接続を行う WCF通信用オブジェクトです。
        /// </summary>
        private IControllerInputRecordingService m_service;

        /// <summary>
        /// コンストラクタ。
        /// WCF通信 名前付きパイプ チャンネルを生成します。接続は最初の呼び出しで行われます。
        /// </summary>
        public ControllerInputRecordingServiceClient()
        {
            ChannelFactory<IControllerInputRecordingService> pipeFactory =
              // 記録した入力は長くなるので、受け取るメッセージの大きさを制限しない
              new ChannelFactory<IControllerInputRecordingService>(new NetNamedPipeBinding() { MaxReceivedMessageSize = int.MaxValue },
              new EndpointAddress(BriviLioWCFServiceAddress.AbsoluteControllerInputRecordingServiceAddress));

            // Only the channel is stored; the factory is not kept.
            this.m_service = pipeFactory.CreateChannel();
        }

        /// <summary>
        /// ゲーム機能 を初期化します。
        /// </summary>
        public void Initialize()
        {
            this.m_service.Initialize();
        }

        /// <summary>
        /// ゲーム機能 の開放処理を行います。
        /// </summary>
        public void Uninitialize()
        {
            this.m_service.Uninitialize();
        }

        /// <summary>
        /// コントローラー入力の記録を開始します。
        /// </summary>
        public void StartControllerInputRecording(GameControllerElements recordElements, GameControllerElements analogElements, byte analogThreshold)
        {
            // analogThreshold is a byte, so the threshold ranges from 0 to 255.
            this.m_service.StartControllerInputRecording(recordElements, analogElements, analogThreshold);
        }

        /// <summary>
        /// コントローラー入力の記録を終了し、記録した入力を返します。
        /// </summary>
        public ControllerInputRecordData[] StopControllerInputRecording()
        {
            // Returns the array the service sends; its size is bounded only by the int.MaxValue
            // message limit set in the constructor.
            return this.m_service.StopControllerInputRecording();
        }
    }
}
