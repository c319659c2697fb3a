/*
 * Checks that ApplicationIpcService passes a keyboard-saved notice, called in on another thread,
 * to its KeyboardSaved handlers on the thread that called Start, by way of that thread's WPF
 * dispatcher.
 */
extern alias keyboard;

using System;
using System.Windows.Threading;
using keyboard::Bririvia.Keyboard.Ipc;
using Xunit;

namespace Bririvia.Tests
{
    public class KeyboardAppTests
    {
        [Fact]
        public void SavedKeyboardNoticeReachesTheThreadThatStartedTheService()
        {
            var service = ApplicationIpcService.Instance;
            string saved = null;
            int savedOnThread = 0;
            Action<string> handler = name => { saved = name; savedOnThread = Environment.CurrentManagedThreadId; };
            service.KeyboardSaved += handler;
            service.Start();
            try
            {
                // The editor's call arrives on a service thread, not on the keyboard's.
                var call = new System.Threading.Thread(() => service.NotifyKeyboardSaved("mine.keyboard"));
                call.Start();
                call.Join();
                // The handler has not run yet: the notice waits for this thread's dispatcher.
                Assert.Null(saved);

                var frame = new DispatcherFrame();
                // The frame ends when this Background item runs, after any work queued at higher
                // priority.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
                Dispatcher.PushFrame(frame);

                Assert.Equal("mine.keyboard", saved);
                Assert.Equal(Environment.CurrentManagedThreadId, savedOnThread);
            }
            finally
            {
                // Instance is shared, so the handler is removed and the service closed for later
                // tests.
                service.KeyboardSaved -= handler;
                service.Close();
            }
        }
    }
}
