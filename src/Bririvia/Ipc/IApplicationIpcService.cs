/*
 * WCF contract through which another process reports a saved keyboard by name.
 */
using System.ServiceModel;

namespace Bririvia.Ipc
{
    // IPCサービスのコントラクト
    [ServiceContract]
    public interface IApplicationIpcService
    {
        [OperationContract]
        void NotifyKeyboardSaved(string name);
    }
}
