using System.ServiceModel;

namespace Bririvia.Game
{
    /// <summary>
    /// Controller input recording service contract, for starting, stopping controller input recording
    /// </summary>
    [ServiceContract]
    public interface IControllerInputRecordingService
    {
        [OperationContract]
        void Initialize();

        [OperationContract]
        void Uninitialize();

        [OperationContract]
        void StartControllerInputRecording(GameControllerElements recordElements, GameControllerElements analogElements, byte analogThreshold);

        [OperationContract]
        ControllerInputRecordData[] StopControllerInputRecording();
    }
}
