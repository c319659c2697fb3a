/*
 * Declares a WCF service contract for driving a game controller. It can set or toggle element
 * values, optionally for a number of milliseconds, and run combos either once or as registered
 * repeating combos addressed by an ID. Each setter returns a GameControllerElements flag set.
 */
using System.ServiceModel;

namespace Bririvia.Game
{
    [ServiceContract()]
    public interface ILansaRia
    {
        [OperationContract()]
        void Initialize();

        [OperationContract]
        void Uninitialize();

        [OperationContract]
        GameControllerElements SetElementValue(GameControllerElements targetElements, sbyte value);

        /// <summary>
        /// targetElements and values are matched by array index, as the SetAnalogElementValues
        /// comment describes for its own arrays.
        /// </summary>
        [OperationContract]
        GameControllerElements SetElementValues(GameControllerElements[] targetElements, sbyte[] values);

        /// <summary>
        /// Same arguments as SetElementValue plus a duration in milliseconds, given as an int.
        /// </summary>
        [OperationContract]
        GameControllerElements SetElementValueFor(GameControllerElements targetElements, sbyte value, int milliseconds);

        [OperationContract]
        GameControllerElements SetElementValuesFor(GameControllerElements[] targetElements, sbyte[] values, int milliseconds);

        [OperationContract]
        GameControllerElements ToggleElementValue(GameControllerElements targetElements);

        /// <summary>
        /// アナログスティックや加速度センサなどのアナログ値の入力情報を送信します。
        /// </summary>
        /// <param name="targetElements">入力を受け付ける要素を指定します。</param>
        /// <param name="values">各入力要素に対してアナログ値をセットします。配列 targetElements 内の値に対応して、-128～127 の値を指定します。</param>
        /// <returns>入力にセットした値のうち、可能であった入力をフラグとして返します。</returns>
        [OperationContract]
        GameControllerElements SetAnalogElementValues(GameControllerElements[] targetElements, sbyte[] values);

        [OperationContract]
        GameControllerElements ExecuteCombo(ComboData[] comboInputs);

        /// <summary>
        /// Returns the ID that UnregisterRepeatCombo, StartRepeatCombo and StopRepeatCombo take.
        /// </summary>
        [OperationContract]
        uint RegisterRepeatCombo(ComboData[] comboInputs);

        [OperationContract]
        void UnregisterRepeatCombo(uint comboID);

        [OperationContract]
        GameControllerElements StartRepeatCombo(uint comboID);

        [OperationContract]
        GameControllerElements StopRepeatCombo(uint comboID);
    }
}
