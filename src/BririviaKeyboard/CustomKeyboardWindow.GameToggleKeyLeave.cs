using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

using Bririvia.Data.Keyboard;
using Bririvia.Game;
using Bririvia.Keyboard.Common.EyeGaze;


namespace Bririvia.Keyboard
{
    /// <summary>
    /// CustomKeyboardWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class CustomKeyboardWindow : KeyboardWindowBase, INotifyPropertyChanged, IEyeGazePointListener
    {
        /// <summary>
        /// ゲーム要素トグルキーからのゲーム要素操作にてOffセット終了時に呼ばれる
        /// </summary>
        /// <param name="gameElementKey"></param>
        private void OnGameToggleKeyOperatorLeave(GameElementToggleKey gameElementKey){
			if( m_gameServiceClient == null ) {
                return;
            }
			// Maps each held element to its configured value; a repeated element keeps the last
			// value, and a null OperateElementValues leaves the map empty and operatingElements at
			// None. The element arrays exist only on each platform's key type, so they are read
			// through dynamic.
			dynamic operateKey = gameElementKey;
			Dictionary<GameControllerElements,sbyte> operateElementValues = new Dictionary<GameControllerElements, sbyte>();
			GameControllerElements operatingElements = GameControllerElements.None;
            for( int i = 0; operateKey.OperateElementValues!=null && i < operateKey.OperateElementValues.Length; i++){
				GameControllerElements element = (GameControllerElements)operateKey.OperateElementValues[i].Element;
				// operatingElements accumulates every held element as flags so the SetOrReset case can
				// test them all at once.
				operatingElements |= element;
				operateElementValues[element] = operateKey.OperateElementValues[i].Value;
			}
			Dictionary<GameControllerElements,sbyte> additionalValues = new Dictionary<GameControllerElements, sbyte>();
			GameControllerElements additionalElements = GameControllerElements.None;
			for( int i = 0; operateKey.AdditionalOperateElementValues!=null && i < operateKey.AdditionalOperateElementValues.Length; i++){
				GameControllerElements element = (GameControllerElements)operateKey.AdditionalOperateElementValues[i].Element;
				additionalElements |= element;
				additionalValues[element] = operateKey.AdditionalOperateElementValues[i].Value;
			}
			// Nothing is reset unless the key both holds elements and adds extra ones; either list
			// empty or null skips the call.
			if( operatingElements != GameControllerElements.None && additionalElements != GameControllerElements.None ){
				try {
					switch(gameElementKey.OperateMode){
						// SetOrReset resets the extra elements only while every held element is still
						// operating; a partial set leaves them untouched.
						case GameToggleKeyOperationModes.SetOrReset://オンオフが指定された場合には、追加操作のゲーム要素を非検出にする。
							//キーの操作しているゲーム要素がすべて操作中の場合
							if((CustomKeyboardStates.Instance.OperatingGameElements & operatingElements)==operatingElements){
								//操作の反映
								CustomKeyboardStates.Instance.OperatingGameElements =
									m_gameServiceClient.SetElementValue(
										additionalElements,
										0);
							}
							break;
						case GameToggleKeyOperationModes.AlwaysChange://押下開始が指定された場合には、追加操作のゲーム要素を非検出にする。
                            // AlwaysChange resets the extra elements without checking the held
                            // ones.
                            CustomKeyboardStates.Instance.OperatingGameElements =
									m_gameServiceClient.SetElementValue(
										additionalElements,
										0);
							break;
						default:
							break;
                    }
				} catch(System.Exception e) {
					// A failure in the call is logged as a warning and OperatingGameElements keeps
					// its previous value.
					ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, e.ToString());
				}
			}
		}
    }
}
