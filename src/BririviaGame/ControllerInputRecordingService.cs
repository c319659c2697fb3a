namespace Bririvia.Game
{
    /// <summary>
    /// IControllerInputRecordingService の WCF サービスです。各操作を GameController.Instance に渡します。
    /// Initialize opens the device too, so recording works without the keyboard.
    /// </summary>
    internal class ControllerInputRecordingService : IControllerInputRecordingService
    {
        public void Initialize()
        {
            // The same fault as the controller service when the adapter cannot be opened.
            new LansaRiaService().Initialize();
        }

        public void Uninitialize()
        {
            GameController.Instance.Uninitialize();
        }

        public void StartControllerInputRecording(GameControllerElements recordElements, GameControllerElements analogElements, byte analogThreshold)
        {
            GameController.Instance.StartControllerInputRecording(recordElements, analogElements, analogThreshold);
        }

        public ControllerInputRecordData[] StopControllerInputRecording()
        {
            return GameController.Instance.StopControllerInputRecording();
        }
    }
}
