using System.ServiceModel;

namespace Bririvia.Game
{
    /// <summary>
    /// Bririvia のゲーム機能 を操作するためのクライアントクラスです。
    /// </summary>
    public class LansaRiaClient
    {
        /// <summary>
        /// ゲームキーボードアプリケーションとの接続を行う WCF通信用オブジェクトです。
        /// </summary>
        private ILansaRia m_service;

        /// <summary>
        /// コンストラクタ。
        /// WCF通信を初期化し、ゲームキーボードアプリケーションとの接続を行います。
        /// </summary>
        public LansaRiaClient()
        {
            ChannelFactory<ILansaRia> pipeFactory = null;

            // WCF通信 名前付きパイプ チャンネルを生成する
            pipeFactory =
              new ChannelFactory<ILansaRia>(new NetNamedPipeBinding(),
              new EndpointAddress(BriviLioWCFServiceAddress.AbsoluteAddress));

            // チャンネルからサービスのプロキシを取得
            this.m_service = pipeFactory.CreateChannel();
        }

        /// <summary>
        /// 【互換性のため残してあります・現在は使用しません】
        /// ゲーム機能 を初期化します。
        /// </summary>
        public void Initialize()
        {
            this.m_service.Initialize();    // ゲームキーボードアプリケーション側にて初期化を行う
        }

        /// <summary>
        /// 【互換性のため残してあります・現在は使用しません】
        /// ゲーム機能 の開放処理を行います。
        /// </summary>
        public void Uninitialize()
        {
            this.m_service.Uninitialize();  // ゲームキーボードアプリケーション側にて開放処理を行う
        }

        /// <summary>
        /// 指定したゲーム操作を行います。
        /// </summary>
        /// <param name="targetElements">設定したいゲーム操作</param>
        /// <param name="value">設定値</param>
        public GameControllerElements SetElementValue(GameControllerElements targetElements, sbyte value)
        {
            return this.m_service.SetElementValue(targetElements, value);
        }

        /// <summary>
        /// 指定したゲーム操作を行います。(複数対応)
        /// </summary>
        /// <param name="targetElements">設定したいゲーム操作の配列</param>
        /// <param name="values">設定値の配列</param>
        public GameControllerElements SetElementValues(GameControllerElements[] targetElements, sbyte[] values)
        {
            return this.m_service.SetElementValues(targetElements, values);
        }

        /// <summary>
        /// 指定したゲーム操作を、指定した時間の間 行います。
        /// </summary>
        /// <param name="targetElements">設定したい操作</param>
        /// <param name="value">設定値</param>
        /// <param name="milliseconds">操作を行う時間</param>
        public GameControllerElements SetElementValueFor(GameControllerElements targetElements, sbyte value, int milliseconds)
        {
            return this.m_service.SetElementValueFor(targetElements, value, milliseconds);
        }

        /// <summary>
        /// 指定したゲーム操作を、指定した時間の間 行います。(複数対応)
        /// </summary>
        /// <param name="targetElements">設定したい操作の配列</param>
        /// <param name="values">設定値の配列</param>
        /// <param name="milliseconds">操作を行う時間</param>
        public GameControllerElements SetElementValuesFor(GameControllerElements[] targetElements, sbyte[] values, int milliseconds)
        {
            return this.m_service.SetElementValuesFor(targetElements, values, milliseconds);
        }

        /// <summary>
        /// 指定したゲーム操作をトグルします。
        /// </summary>
        /// <param name="targetElements">トグルするゲーム操作</param>
        public GameControllerElements ToggleElementValue(GameControllerElements targetElements)
        {
            return this.m_service.ToggleElementValue(targetElements);
        }

        /// <summary>
        /// 単位 以上で、最大値未満 の値が設定可能なゲーム操作に値を設定します。
        /// </summary>
        /// <param name="targetElements">設定したい操作の配列</param>
        /// <param name="values">設定値の配列</param>
        public GameControllerElements SetAnalogElementValues(GameControllerElements[] targetElements, sbyte[] values)
        {
            return this.m_service.SetAnalogElementValues(targetElements, values);
        }

        /// <summary>
        /// 指定したコマンドを実行します。
        /// </summary>
        /// <param name="comboInputs">設定したいコンボのコマンドリスト</param>
        public GameControllerElements ExecuteCombo(ComboData[] comboInputs)
        {
            return this.m_service.ExecuteCombo(comboInputs);
        }

        /// <summary>
        /// 指定したコマンドをリピートコンボとして登録します。
        /// </summary>
        /// <param name="comboInputs">登録したいコンボのコマンドリスト</param>
        public uint RegisterRepeatCombo(ComboData[] comboInputs)
        {
            return this.m_service.RegisterRepeatCombo(comboInputs);
        }

        /// <summary>
        /// 指定したコンボIDを、リピートコンボから削除します。
        /// </summary>
        /// <param name="comboID">コンボID</param>
        public void UnregisterRepeatCombo(uint comboID)
        {
            this.m_service.UnregisterRepeatCombo(comboID);
        }

        /// <summary>
        /// 指定したコンボID を開始します。
        /// </summary>
        /// <param name="comboID">コンボID</param>
        public GameControllerElements StartRepeatCombo(uint comboID)
        {
            return this.m_service.StartRepeatCombo(comboID);
        }

        /// <summary>
        /// 指定したコンボIDを停止します。
        /// </summary>
        /// <param name="comboID">コンボID</param>
        public GameControllerElements StopRepeatCombo(uint comboID)
        {
            return this.m_service.StopRepeatCombo(comboID);
        }
    }
}
