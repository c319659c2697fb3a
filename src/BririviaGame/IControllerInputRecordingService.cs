/*
 * Declares a WCF service contract for recording controller input. The start call takes the
 * elements to record, the subset that is analog, and a threshold for the non-analog ones. The stop
 * call returns the recorded data, or null when nothing was recorded.
 */
using System.ServiceModel;

namespace Bririvia.Game
{
    [ServiceContract()]
    public interface IControllerInputRecordingService
    {
        /// <summary>
        /// Paired with Uninitialize below; neither takes arguments nor returns a value.
        /// </summary>
        [OperationContract()]
        void Initialize();

        [OperationContract]
        void Uninitialize();

        /// <summary>
        /// コントローラ入力記録を開始します。
        /// </summary>
        /// <param name="recordElements">記録対象とする要素を指定します。</param>
        /// <param name="analogElements">指定した要素がアナログ入力に対応しているか設定します。</param>
        /// <param name="analogThreshold">指定した要素が非アナログ入力である場合のしきい値を設定します。</param>
        [OperationContract()]
        void StartControllerInputRecording(GameControllerElements recordElements, GameControllerElements analogElements, byte analogThreshold);

        /// <summary>
        /// コントローラ入力記録を終了します。
        /// </summary>
        /// <returns>記録されたコントローラ入力を返します。入力記録を開始していないまたは、記録中に操作がなかった場合は null を返します。</returns>
        [OperationContract()]
        ControllerInputRecordData[] StopControllerInputRecording();
    }
}
