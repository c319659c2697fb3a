/*
 * Holds plain state records for controller emulation. GameElementState keeps an element's current
 * value and its last press and release outputs. Each output is a GemeControllerOutput that pairs
 * an output index and value with a time. AddNextComboInputData pairs a combo ID with a time.
 */
using System;

namespace Bririvia.Game
{
    internal class GameElementState
    {
        public GameElementState()
        {
        }

        public sbyte Value { get; set; }
        public GemeControllerOutput LastPressData { get; set; }
        public GemeControllerOutput LastReleaseData { get; set; }
    }

    internal class GemeControllerOutput
    {
        public GemeControllerOutput(int outputDataIndex, sbyte value, DateTime executeTime)
        {
            OutputDataIndex = outputDataIndex;
            Value = value;
            ExecuteTime = executeTime;
        }

        public int OutputDataIndex { get; private set; }
        public sbyte Value { get; private set; }
        /// <summary>
        /// Unlike the index and value, the time has a public setter, so it can be changed after
        /// construction.
        /// </summary>
        public DateTime ExecuteTime { get; set; }
    }

    internal class AddNextComboInputData
    {
        public AddNextComboInputData(uint comboID, DateTime executeTime)
        {
            ComboID = comboID;
            ExecuteTime = executeTime;
        }

        public uint ComboID { get; private set; }
        public DateTime ExecuteTime { get; set; }
    }
}
