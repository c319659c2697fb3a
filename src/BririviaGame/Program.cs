/*
 * Hosts both WCF services in one console process: each gets its own ServiceHost on the same base
 * address and the same named-pipe binding, with a distinct endpoint address. The hosts open in
 * order, the thread blocks on Console.ReadLine, and shutdown closes them in reverse before
 * disposing the shared GameController, so both hosts stop before the controller they call into is
 * disposed.
 */
using System;
using System.ServiceModel;

namespace Bririvia.Game
{
    /// <summary>
    /// ゲームサービスのプロセスです。両サービスを名前付きパイプで公開し、Enter（または入力の終わり）まで動作します。
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            // The keyboard keeps one session for its whole life: it must not end when the keys rest.
            NetNamedPipeBinding binding = new NetNamedPipeBinding() { ReceiveTimeout = TimeSpan.MaxValue };
            ServiceHost lansaRiaHost = new ServiceHost(typeof(LansaRiaService), new Uri(BriviLioWCFServiceAddress.BaseAddress));
            lansaRiaHost.AddServiceEndpoint(typeof(ILansaRia), binding, BriviLioWCFServiceAddress.ServiceAddress);
            ServiceHost recordingHost = new ServiceHost(typeof(ControllerInputRecordingService), new Uri(BriviLioWCFServiceAddress.BaseAddress));
            recordingHost.AddServiceEndpoint(typeof(IControllerInputRecordingService), binding, BriviLioWCFServiceAddress.ControllerInputRecordingServiceAddress);
            lansaRiaHost.Open();
            recordingHost.Open();

            Console.WriteLine("Serving " + BriviLioWCFServiceAddress.AbsoluteAddress + " and " + BriviLioWCFServiceAddress.AbsoluteControllerInputRecordingServiceAddress);
            Console.WriteLine("Press Enter to stop.");
            Console.ReadLine();

            recordingHost.Close();
            lansaRiaHost.Close();
            GameController.Instance.Dispose();
        }
    }
}
