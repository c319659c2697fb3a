/*
 * Hosts one shared instance as a named-pipe WCF service that other processes call to report a
 * saved keyboard. Start captures the calling thread's dispatcher and opens the host. Incoming
 * calls run off that thread and are queued back onto it before KeyboardSaved fires. Close shuts
 * the host and can safely be called again, or before Start.
 */
using System;
using System.ServiceModel;
using System.Windows.Threading;
using Bririvia.Ipc;

namespace Bririvia.Keyboard.Ipc
{
    /// <summary>
    /// エディターからの通知を受ける IPC サービス (ApplicationIpcClient.ServiceAddress)
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false)]
    public class ApplicationIpcService : IApplicationIpcService
    {
        private static readonly ApplicationIpcService s_instance = new ApplicationIpcService();

        private ServiceHost m_host;

        private Dispatcher m_dispatcher;

        public static ApplicationIpcService Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// キーボードが保存されたときに、Start を呼んだスレッドで発生します。引数はキーボード名です。
        /// </summary>
        public event Action<string> KeyboardSaved;

        public void Start()
        {
            m_dispatcher = Dispatcher.CurrentDispatcher;
            m_host = new ServiceHost(this, ApplicationIpcClient.BaseAddress);
            m_host.AddServiceEndpoint(typeof(IApplicationIpcService), new NetNamedPipeBinding(), ApplicationIpcClient.ServiceSubAddress);
            m_host.Open();
        }

        public void Close()
        {
            if (m_host != null)
            {
                try
                {
                    m_host.Close();
                }
                catch (Exception)
                {
                    // Close throws if the host is faulted or times out, and Abort then tears it
                    // down at once.
                    m_host.Abort();
                }
                m_host = null;
            }
        }

        public void NotifyKeyboardSaved(string name)
        {
            // BeginInvoke returns at once, so the remote caller does not wait for the handlers to
            // run.
            m_dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => KeyboardSaved?.Invoke(name)));
        }
    }
}
