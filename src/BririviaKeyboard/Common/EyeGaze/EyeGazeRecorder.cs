/*
 * Records desktop eye-gaze sessions: a polling thread watches a configurable start key, and each
 * press runs one session that can record camera video, saves timed full-screen JPEG slides on a
 * second thread, and logs gaze data from a TM5 client into a record file. Threads share state
 * through byte and int fields accessed with Thread.VolatileRead and VolatileWrite, while message
 * boxes, the camera preparation and countdown window and the start of video are sent to
 * Dispatcher. Callers set MainWindow and Dispatcher, call Initialize, then EnableRecording;
 * DisableRecording or Uninitialize end the polling loop. A completed session is added to the
 * project's record summaries, and a canceled or aborted one has its log, video and slide files
 * deleted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using MFCapture;
using Bririvia.Keyboard.EyeConRCData;
using Bririvia.Keyboard.Properties;
using Bririvia.Keyboard.Common;
using Bririvia.Keyboard.Common.EyeGaze.TM5;

namespace Bririvia.Keyboard.Common.EyeGaze
{
	/// <summary>
	/// Single shared recorder reached through Instance; one session runs at a time on the polling
	/// thread, which blocks in RecordData until that session ends.
	/// </summary>
	internal class EyeGazeRecorder
	{
		/// <summary>
		/// Formatted with the invariant culture from RecordSummary.RecordTime, so a session started
		/// at 14:05:09 gets a name ending in _140509.ecrc; the camera video uses the same name with
		/// the .wmv extension.
		/// </summary>
		private const string RecordDataFileNameFormat = "{0:yyyyMMdd_HHmmss}.ecrc";
		private const string DesktopImageFolderFormat = "{0:yyyyMMdd_HHmmss}";
		private const string RecordFolderNameSuffix = "_Records";
		private const string SlideResourcesFolderNameSuffix = "_Slides";
		private const string CaptureVideoFileExtension = ".wmv";
		/// <summary>
		/// Applied with Path.ChangeExtension to the project path, so the summaries file sits beside
		/// the project file as briviLioRC.rclist.
		/// </summary>
		internal const string RecordSummariesFileExtension = ".rclist";
		private const string SlideListFileName = "SlideList.dat";

		static EyeGazeRecorder s_instance;

		/// <summary>
		/// Set to 1 by Uninitialize; the polling loop stops on it and a running session treats it
		/// as a cancel.
		/// </summary>
		byte m_uninitialized;

		string m_projectFolder;
		string m_projectPath;

		/// <summary>
		/// Read by the polling loop and by the dispatcher callback that restarts polling when that
		/// loop exits.
		/// </summary>
		byte m_recordingEnabled;

		Thread m_screenLoggingThread;

		Thread m_screenCaptureThread;
		/// <summary>
		/// Set by the screen capture thread when it throws; RecordData polls it and ends the
		/// session as aborted.
		/// </summary>
		byte m_screenCaptureThreadErrorAborted;
		/// <summary>
		/// Set when the user declines to continue without video; RecordData then skips logging and
		/// shows no generic error box for the abort.
		/// </summary>
		byte m_screenCaptureThreadAbortedForVideoRecodingError;
		/// <summary>
		/// RecordData sets this to 1 to end the capture loop.
		/// </summary>
		byte m_stopScreenCaptureThread;
		/// <summary>
		/// Handshake flag: RecordData spins until the capture thread sets it, either after the
		/// first screenshot or on any path that ends the session early.
		/// </summary>
		byte m_firstScreenCaptured;
		/// <summary>
		/// DateTime ticks taken when the stop or cancel key is seen, written before the capture
		/// thread is told to stop so the last slide's duration ends at that moment.
		/// </summary>
		long m_loggingStopTime;

		/// <summary>
		/// 1 once VideoCapturer.InitializeRecording has succeeded for this session; the capture
		/// thread reads it to decide whether to prepare the camera.
		/// </summary>
		byte m_recordingVideo;
		/// <summary>
		/// 1 once PrepareRecording has succeeded, cleared again if preparation times out; decides
		/// whether video is started, stopped and kept.
		/// </summary>
		byte m_recordingVideoStarted;
		/// <summary>
		/// Signalled by the PrepareRecordingCompleted handler; the capture thread waits on it for
		/// at most PrepareCameraTimeout.
		/// </summary>
		AutoResetEvent m_videoRecordingStartWaitEvent;
		PreparingCameraWindow m_preparingCameraWindow;
		/// <summary>
		/// 0 while camera preparation is pending, 1 once the completion handler ran, 2 once the
		/// timeout path claimed it; both run on the dispatcher and act only on 0, so just the first
		/// one proceeds.
		/// </summary>
		byte m_prepareCameraResult;
		/// <summary>
		/// Gate the capture thread waits on before its first screenshot; it stays signalled unless
		/// a countdown is going to run, and the countdown handler sets it again.
		/// </summary>
		AutoResetEvent m_countDownWaitEvent;

		/// <summary>
		/// 0 means no countdown; otherwise the value passed to the preparing window's countdown.
		/// </summary>
		int m_countDownTimeBeforeRecording;

		/// <summary>
		/// Guards m_logging, m_logData and m_startTimeStamp, which StartLogging, StopLogging and
		/// the TM5 detail-data handler all touch.
		/// </summary>
		object m_lockObj;
		bool m_logging;
		EyeGazeLogData m_logData;
		/// <summary>
		/// TimeStamp of the first sample in a session; logged times are offsets from it, and null
		/// means no sample has arrived yet.
		/// </summary>
		double? m_startTimeStamp;

		/// <summary>
		/// Holds the current eye gaze client only while it is connected and is a TM5Client;
		/// EyeGazeClient_ReportConnectionResult keeps it up to date.
		/// </summary>
		TM5Client m_tm5Client;

		private EyeGazeRecorder()
		{
			// The project file and its _Records and _Slides folders all live under this folder in
			// the user's Personal folder.
			m_projectFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "briviLioRC");
			m_projectPath = Path.Combine(m_projectFolder, "briviLioRC.ecrcproj");
			m_lockObj = new object();
		}

		public static EyeGazeRecorder Instance
		{
			get
			{
				// Created on first access with no locking, so the first access is expected to come
				// from a single thread.
				return s_instance ?? (s_instance = new EyeGazeRecorder());
			}
		}

		/// <summary>
		/// Owner for message boxes; with Dispatcher it has to be set before Initialize or
		/// EnableRecording, since both are used from worker threads.
		/// </summary>
		public Window MainWindow { get; set; }
		public Dispatcher Dispatcher { get; set; }

		/// <summary>
		/// Loads the project if its file exists, or starts a new Desktop project in memory; it is
		/// written to disk only after the first completed session.
		/// </summary>
		public void Initialize()
		{
			try
			{
				if (File.Exists(m_projectPath))
					Project = ProjectData.LoadProject(m_projectPath);
				else
					Project = new ProjectData() { Type = ProjectTypes.Desktop };
			}
			catch (Exception exc)
			{
				// On a load failure Project keeps its previous value, null on first use, so
				// EnableRecording will then refuse to start.
				ApplicationTraceSource.TraceEvent(TraceEventType.Error, 0, exc.ToString());
				MessageBox.Show(MainWindow, global::Bririvia.Keyboard.Properties.Resources.RecordProjectLoadErrorMessage, global::Bririvia.Keyboard.Properties.Resources.ApplicationName);
			}

			// Starts COM and Media Foundation for camera recording, here on the UI thread.
			try
			{
				VideoCapturer.Instance.Initialize(ApplicationTraceSource.TraceSource);
			}
			catch (Exception exc)
			{
				ApplicationTraceSource.TraceEvent(TraceEventType.Error, 0, exc.ToString());
			}

			// Keeps m_tm5Client in step with connection changes so logging can turn TM5 detail
			// data on and off.
			EyeGazeClient.Instance.ReportConnectionResult += EyeGazeClient_ReportConnectionResult;
		}

		public void Uninitialize()
		{
			// Unhooks first, then sets the flag that the polling loop and any running session
			// check.
			EyeGazeClient.Instance.ReportConnectionResult -= EyeGazeClient_ReportConnectionResult;

			Thread.VolatileWrite(ref m_uninitialized, 1);
		}

		/// <summary>
		/// Always unhooks the previous client before hooking a new one, so one client never gets
		/// the handler twice and a disconnect leaves m_tm5Client null.
		/// </summary>
		void EyeGazeClient_ReportConnectionResult(object sender, ReportConnectionResultEventArgs e)
		{
			if (m_tm5Client != null)
			{
				m_tm5Client.ReportEyeDetailData -= new EventHandler<ReportEyeDetailDataEventArgs>(TM5Client_ReportEyeDetailData);

				m_tm5Client = null;
			}

			if (e.ConnectionState == ConnectionStates.Connected && EyeGazeClient.Instance.CurrentClient is TM5Client)
			{
				m_tm5Client = (TM5Client)EyeGazeClient.Instance.CurrentClient;

				m_tm5Client.ReportEyeDetailData += new EventHandler<ReportEyeDetailDataEventArgs>(TM5Client_ReportEyeDetailData);
			}
		}

		internal static ProjectData Project { get; private set; }

		/// <summary>
		/// Sets the flag before the thread starts so the loop condition already holds on its first
		/// check.
		/// </summary>
		public void EnableRecording()
		{
			if (Project == null)
			{
				MessageBox.Show(MainWindow, global::Bririvia.Keyboard.Properties.Resources.RecordProjectLoadErrorMessage, global::Bririvia.Keyboard.Properties.Resources.ApplicationName);
				return;
			}

			try
			{
				Thread.VolatileWrite(ref m_recordingEnabled, 1);

				m_screenLoggingThread = new Thread(RocordingThreadProc);
				m_screenLoggingThread.Start();
			}
			catch (Exception exc)
			{
				ApplicationTraceSource.TraceEvent(TraceEventType.Error, 0, exc.ToString());
				MessageBox.Show(MainWindow, global::Bririvia.Keyboard.Properties.Resources.CanNotEnableRecording, global::Bririvia.Keyboard.Properties.Resources.ApplicationName);
			}
		}

		/// <summary>
		/// Only clears the flag: the polling loop leaves at its next check, while a session already
		/// running goes on until its stop or cancel key.
		/// </summary>
		public void DisableRecording()
		{
			Thread.VolatileWrite(ref m_recordingEnabled, 0);
		}

		/// <summary>
		/// Polls the start key and runs one session per press; when the loop ends, even through an
		/// exception, it asks the dispatcher to restart polling if recording is still enabled.
		/// </summary>
		void RocordingThreadProc()
		{
			try
			{
				Key desktopRecordingStartKey = KeyInterop.KeyFromVirtualKey(Settings.Default.DesktopRecordStartKey);

				// A first GetAsyncKeyState call clears the key's pressed-since-last-call bit, so a
				// press made before polling began does not start a session.
				Win32Imports.GetAsyncKeyState(KeyInterop.VirtualKeyFromKey(desktopRecordingStartKey));

				while (Thread.VolatileRead(ref m_recordingEnabled) != 0 && Thread.VolatileRead(ref m_uninitialized) == 0)
				{
					try
					{
						// When the start key is changed in settings, spin until the new key is
						// released so that the press used to set it does not start a recording.
						if (KeyInterop.VirtualKeyFromKey(desktopRecordingStartKey) != Settings.Default.DesktopRecordStartKey)
						{
							desktopRecordingStartKey = KeyInterop.KeyFromVirtualKey(Settings.Default.DesktopRecordStartKey);

							while (Win32Imports.GetAsyncKeyState(KeyInterop.VirtualKeyFromKey(desktopRecordingStartKey)) != 0)
							{
							}
						}
					}
					catch (InvalidCastException)
					{
						// On this exception the loop simply tries again on its next pass.
						continue;
					}

					// Any nonzero state (key down now or pressed since the last call) starts a
					// session.
					if (Win32Imports.GetAsyncKeyState(KeyInterop.VirtualKeyFromKey(desktopRecordingStartKey)) == 0)
						continue;

					RecordSummary summary = new RecordSummary()
					{
						RecordTime = DateTime.Now
					};

					string logFilePath = GetLogFilePath(m_projectPath, summary);
					string slideFolderPath;

					// Version 2 and later give each session its own folder, for example
					// briviLioRC_Slides\yyyyMMdd_HHmmss; older projects put all slides into
					// briviLioRC_Slides.
					if (Project.ProjectVersion >= 2)
					{
						slideFolderPath = GetSlideRecordFolderPath(m_projectPath, summary);
					}
					else
					{
						//スライドバージョン１だった場合にスライドバージョン２プロジェクトを記録してしまうと
						//スライドフォルダが重複する危険性があるので、プロジェクトのスライドフォルダを指定する
						slideFolderPath = GetProjectSlideDataFolderPath(m_projectPath);
					}

					try
					{
						// False means the user declined to go on without a camera; no files have
						// been written yet, so polling just resumes.
						if (!InitializeRecording(summary, logFilePath, slideFolderPath))
							continue;
					}
					catch (Exception exc)
					{
						ApplicationTraceSource.TraceEvent(TraceEventType.Error, 0, exc.ToString());
						MessageBox.Show(MainWindow, global::Bririvia.Keyboard.Properties.Resources.CanNotStartLogging, global::Bririvia.Keyboard.Properties.Resources.ApplicationName);
					}

					// Blocks this thread for the whole session, until stop, cancel, abort or
					// Uninitialize.
					RecordData(summary, logFilePath, slideFolderPath);

					// Spins until both the start key and the cancel key are released, so the press
					// that ended the session does not start the next one.
					while (true)
					{
						try
						{
							if (Win32Imports.GetAsyncKeyState(Settings.Default.DesktopRecordStartKey) == 0 &&
								Win32Imports.GetAsyncKeyState(Settings.Default.RecordCancelKey) == 0)
							{
								break;
							}
						}
						catch (InvalidCastException)
						{
						}
					}
				}
			}
			catch (Exception exc)
			{
				ApplicationTraceSource.TraceEvent(TraceEventType.Error, 0, exc.ToString());
				ShowMessageBox(global::Bririvia.Keyboard.Properties.Resources.RecordingThreadErrorMessage, MessageBoxButton.OK);
			}

			// Runs on the UI thread: clears the thread field, then restarts polling, which matters
			// when the loop left through an exception while still enabled.
			Dispatcher.BeginInvoke(new Action(() =>
									{
										m_screenLoggingThread = null;

										if (Thread.VolatileRead(ref m_recordingEnabled) != 0 && Thread.VolatileRead(ref m_uninitialized) == 0)
											EnableRecording();
									}), DispatcherPriority.Normal);
		}

		/// <summary>
		/// Lets a worker thread show a modal message box on the UI thread: it posts the call, waits
		/// in 500 ms slices until the operation is neither pending nor executing, and returns the
		/// result captured by the lambda.
		/// </summary>
		MessageBoxResult ShowMessageBox(string message, MessageBoxButton button)
		{
			MessageBoxResult result = MessageBoxResult.None;

			TimeSpan waitTimeout = TimeSpan.FromMilliseconds(500);

			var operation = Dispatcher.BeginInvoke(new Action(() =>
			{
				result = MessageBox.Show(MainWindow, message, global::Bririvia.Keyboard.Properties.Resources.ApplicationName, button);
			}), DispatcherPriority.Normal);

			var status = operation.Wait(waitTimeout);

			while (status == DispatcherOperationStatus.Pending || status == DispatcherOperationStatus.Executing)
			{
				status = operation.Wait(waitTimeout);
			}

			return result;
		}

		/// <summary>
		/// Resets per-session flags and events and sets up the camera if enabled; both events start
		/// signalled so the capture thread's waits pass at once when there is neither video nor
		/// countdown.
		/// </summary>
		public bool InitializeRecording(Bririvia.Keyboard.EyeConRCData.RecordSummary summary, string logFilePath, string slideDataFolder)
		{
			m_videoRecordingStartWaitEvent = new AutoResetEvent(true);
			m_countDownWaitEvent = new AutoResetEvent(true);

			m_prepareCameraResult = 0;

			Thread.VolatileWrite(ref m_countDownTimeBeforeRecording, 0);

			// The countdown applies only when it is switched on and its time is positive.
			if (Settings.Default.CountDownBeforeRecording && Settings.Default.RecordingStartCountDownTime > 0)
			{
				Thread.VolatileWrite(ref m_countDownTimeBeforeRecording, Settings.Default.RecordingStartCountDownTime);
			}

			Thread.VolatileWrite(ref m_recordingVideo, 0);
			Thread.VolatileWrite(ref m_recordingVideoStarted, 0);

			if (Settings.Default.CaptureCamera)
			{
				Tuple<string, string> camera = null;

				try
				{
					// A failure to list or pick a camera is only traced; camera stays null and the
					// user is asked whether to go on without video.
					camera = AppHelper.SelectCamera(AppHelper.FilterIgnoreCamera(VideoCapturer.Instance.GetCameraList()), Settings.Default.SelectedCameraID);
				}
				catch (Exception exc)
				{
					ApplicationTraceSource.TraceEvent(TraceEventType.Error, 0, exc.ToString());
				}

				if (camera != null)
				{
					// The video file goes beside the log file, so X.ecrc becomes X.wmv in the
					// _Records folder, which may not exist yet.
					string directoryPath = Path.GetDirectoryName(logFilePath);

					if (!Directory.Exists(directoryPath))
					{
						Directory.CreateDirectory(directoryPath);
					}

					try
					{
						VideoCapturer.Instance.InitializeRecording(camera.Item2, Path.ChangeExtension(logFilePath, CaptureVideoFileExtension));
						Thread.VolatileWrite(ref m_recordingVideo, 1);

						// Reset so the capture thread waits for PrepareRecordingCompleted before
						// taking screenshots.
						m_videoRecordingStartWaitEvent.Reset();
						VideoCapturer.Instance.PrepareRecordingCompleted += VideoCapturer_PrepareRecordingCompleted;
					}
					catch (Exception exc)
					{
						ApplicationTraceSource.TraceEvent(TraceEventType.Error, 0, exc.ToString());

						if (ShowMessageBox(global::Bririvia.Keyboard.Properties.Resources.ConfirmStartRecordingWithoutVideoRecording, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
						{
							// Both events are disposed here because RecordData, which disposes
							// them otherwise, will not run for this press.
							m_videoRecordingStartWaitEvent.Dispose();
							m_countDownWaitEvent.Dispose();
							return false;
						}
					}
				}
				else if (ShowMessageBox(global::Bririvia.Keyboard.Properties.Resources.ConfirmStartRecordingWithoutVideoRecording, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
				{
					m_videoRecordingStartWaitEvent.Dispose();
					m_countDownWaitEvent.Dispose();
					return false;
				}
			}

			// Without video the countdown gate is closed here; with video it is closed later, by
			// the preparation handler or by the timeout path.
			if (Thread.VolatileRead(ref m_recordingVideo) != 1 && Thread.VolatileRead(ref m_countDownTimeBeforeRecording) > 0)
			{
				m_countDownWaitEvent.Reset();
			}

			// Created before the capture thread writes its first JPEG into it.
			if (!Directory.Exists(slideDataFolder))
				Directory.CreateDirectory(slideDataFolder);

			return true;
		}

		/// <summary>
		/// Runs on the dispatcher when the countdown ends: closes the window, starts video only if
		/// it was prepared and not dropped by the timeout path, then opens the gate for the capture
		/// thread.
		/// </summary>
		private void PreparingCameraWindow_CountDownCompleted(object sender, EventArgs e)
		{
			Dispatcher.BeginInvoke(new Action(() =>
			{
				if (m_preparingCameraWindow != null)
				{
					m_preparingCameraWindow.Close();
				}

				if (Thread.VolatileRead(ref m_recordingVideo) == 1 && Thread.VolatileRead(ref m_recordingVideoStarted) == 1)
				{
					VideoCapturer.Instance.StartRecording();
				}

				m_countDownWaitEvent.Set();
			}), DispatcherPriority.Send);
		}

		/// <summary>
		/// Runs on the dispatcher when the camera is ready, and only if the timeout path has not
		/// claimed m_prepareCameraResult: it starts a countdown, with video then started by its
		/// handler, or closes the window and starts video now, and signals the capture thread in
		/// both cases.
		/// </summary>
		private void VideoCapturer_PrepareRecordingCompleted(object sender, EventArgs e)
		{
			Dispatcher.BeginInvoke(new Action(() =>
			{
				if (m_prepareCameraResult == 0)
				{
					m_prepareCameraResult = 1;

					int countDown = Thread.VolatileRead(ref m_countDownTimeBeforeRecording);

					if (countDown > 0)
					{
						m_countDownWaitEvent.Reset();

						m_preparingCameraWindow.CountDownCompleted += PreparingCameraWindow_CountDownCompleted;
						m_preparingCameraWindow.CountDown(countDown);
					}
					else
					{
						if (m_preparingCameraWindow != null)
						{
							m_preparingCameraWindow.Close();
						}

						VideoCapturer.Instance.StartRecording();
					}
					m_videoRecordingStartWaitEvent.Set();
				}
			}), DispatcherPriority.Send);
		}

		/// <summary>
		/// Runs one session: starts the capture thread, waits for its first screenshot, logs gaze
		/// data until stop, cancel, abort or Uninitialize, then saves the results or deletes the
		/// session's files.
		/// </summary>
		void RecordData(RecordSummary summary, string logFilePath, string slideDataFolder)
		{
			bool canceled = false;
			bool aborted = false;

			int captureVideoError = 0;

			//パソコン画面専用
			List<SlideDataBase> slideDataList = new List<SlideDataBase>();

			try
			{
				Key desktopRecordingStartKey = KeyInterop.KeyFromVirtualKey(Settings.Default.DesktopRecordStartKey);
				Key recordCancelKey = KeyInterop.KeyFromVirtualKey(Settings.Default.RecordCancelKey);

				// Clears both keys' pressed-since-last-call bits so earlier presses are not read
				// as stop or cancel.
				Win32Imports.GetAsyncKeyState(KeyInterop.VirtualKeyFromKey(desktopRecordingStartKey));
				Win32Imports.GetAsyncKeyState(KeyInterop.VirtualKeyFromKey(recordCancelKey));

				Thread.VolatileWrite(ref m_stopScreenCaptureThread, 0);
				Thread.VolatileWrite(ref m_firstScreenCaptured, 0);
				Thread.VolatileWrite(ref m_screenCaptureThreadAbortedForVideoRecodingError, 0);
				Thread.VolatileWrite(ref m_screenCaptureThreadErrorAborted, 0);

				// The capture thread fills slideDataList; RecordData reads it only after Join
				// below.
				m_screenCaptureThread = new Thread(ScreenCaptureThreadProc);
				m_screenCaptureThread.Start(Tuple.Create(slideDataFolder, slideDataList));

				// Spins until the capture thread has taken its first screenshot, after any
				// countdown or camera preparation. The video-error paths and the capture thread's
				// error path also set m_firstScreenCaptured so this wait ends.
				while (Thread.VolatileRead(ref m_firstScreenCaptured) == 0)
				{
				}

				// Nonzero means the user declined to go on without video, so nothing is logged and
				// the session counts as aborted.
				if (Thread.VolatileRead(ref m_screenCaptureThreadAbortedForVideoRecodingError) == 0)
				{
					StartLogging();

					while (true)
					{
						try
						{
							//キーが変更された場合はキーが離されるまで待つ

							if (KeyInterop.VirtualKeyFromKey(desktopRecordingStartKey) != Settings.Default.DesktopRecordStartKey)
							{
								desktopRecordingStartKey = KeyInterop.KeyFromVirtualKey(Settings.Default.DesktopRecordStartKey);

								while (Win32Imports.GetAsyncKeyState(KeyInterop.VirtualKeyFromKey(desktopRecordingStartKey)) != 0)
								{
								}
							}

							if (KeyInterop.VirtualKeyFromKey(recordCancelKey) != Settings.Default.RecordCancelKey)
							{
								recordCancelKey = KeyInterop.KeyFromVirtualKey(Settings.Default.RecordCancelKey);

								while (Win32Imports.GetAsyncKeyState(KeyInterop.VirtualKeyFromKey(recordCancelKey)) != 0)
								{
								}
							}
						}
						catch (InvalidCastException)
						{
							continue;
						}

						// Stopping needs the pressed-since-last-call bit: a state with only the
						// high bit set, a key held down since before the bits were cleared, does
						// not stop.
						int keyState = Win32Imports.GetAsyncKeyState(Settings.Default.DesktopRecordStartKey);

						if (keyState != 0 && (keyState & 1) != 0)
						{
							//記録終了
							break;
						}
						else if (Win32Imports.GetAsyncKeyState(Settings.Default.RecordCancelKey) != 0)
						{
							canceled = true;
							break;
						}
						else if (Thread.VolatileRead(ref m_screenCaptureThreadErrorAborted) != 0)
						{
							aborted = true;
							break;
						}
						else if (Thread.VolatileRead(ref m_uninitialized) != 0)
						{
							canceled = true;
							break;
						}
					}

					// The stop time is stored before the capture thread is told to stop, so its
					// last slide duration ends exactly here.
					Thread.VolatileWrite(ref m_loggingStopTime, DateTime.Now.Ticks);
					Thread.VolatileWrite(ref m_stopScreenCaptureThread, 1);

					string directoryPath = Path.GetDirectoryName(logFilePath);

					if (!Directory.Exists(directoryPath))
					{
						Directory.CreateDirectory(directoryPath);
					}

					// Writes the gaze log as the .ecrc file; the folder is created just above in
					// case no camera setup made it.
					StopLogging(logFilePath);

					if (Thread.VolatileRead(ref m_recordingVideoStarted) == 1)
					{
						// A nonzero HRESULT from StopRecording is kept; the session is still
						// saved, but its video file is deleted later.
						captureVideoError = VideoCapturer.Instance.StopRecording();
					}
				}
				else
				{
					aborted = true;
				}

				// Waits for the capture thread in every path that gets here, so slideDataList is
				// complete and no JPEG is still being written.
				m_screenCaptureThread.Join();
			}
			catch (Exception exc)
			{
				ApplicationTraceSource.TraceEvent(TraceEventType.Error, 0, exc.ToString());
				aborted = true;
			}

			// The project file is written only once, after the first completed session, when it
			// does not exist yet.
			if (!aborted && !canceled)
			{
				try
				{
					if (!File.Exists(m_projectPath))
					{
						ProjectData.Save(m_projectPath, Project);
					}
				}
				catch (Exception exc)
				{
					ApplicationTraceSource.TraceEvent(TraceEventType.Error, 0, exc.ToString());
					aborted = true;
				}
			}

			if (!aborted && !canceled)
			{
				// VideoRecorded is true only if video started and stopping it returned 0.
				if (Thread.VolatileRead(ref m_recordingVideoStarted) == 1 && captureVideoError == 0)
					summary.VideoRecorded = true;
				string recordSummariesFilePath = Path.ChangeExtension(m_projectPath, RecordSummariesFileExtension);

				// Version 2 and later write SlideList.dat into the session folder and the whole
				// summary list; on failure the summary is taken back out and both the slide folder
				// and the summaries file are deleted.
				if (Project.ProjectVersion >= 2)
				{
					try
					{
						Project.RecordSummaryList.Add(summary);

						ProjectData.SaveRecordedSlideList(Path.Combine(slideDataFolder, SlideListFileName), slideDataList);
						ProjectData.SaveRecordSummaries(recordSummariesFilePath, Project.RecordSummaryList);
					}
					catch (Exception exc)
					{
						ApplicationTraceSource.TraceEvent(TraceEventType.Error, 0, exc.ToString());
						aborted = true;

						//録画リストからこの録画情報を削除

						Project.RecordSummaryList.Remove(summary);

						//スライドフォルダを削除

						try
						{
							if (Directory.Exists(slideDataFolder))
								Directory.Delete(slideDataFolder, true);
						}
						catch { }

						//録画リストファイルを削除

						try
						{
							if (File.Exists(recordSummariesFilePath))
								File.Delete(recordSummariesFilePath);
						}
						catch { }
					}
				}
				else
				{
					try
					{
						// Older projects keep the slides in the project itself. On failure this
						// session's entries are taken back out of the in-memory SlideList.
						Project.RecordSummaryList.Add(summary);
						// The summaries file is written first, then the slides are appended to the
						// project and the whole project is saved.
						ProjectData.SaveRecordSummaries(recordSummariesFilePath, Project.RecordSummaryList);

						//スライドバージョン完成版ではないのでスライドリストファイルに直接書き込み

						foreach (var slideData in slideDataList)
						{
							Project.SlideList.Add(slideData);
						}

						ProjectData.Save(m_projectPath, Project);
					}
					catch (Exception exc)
					{
						ApplicationTraceSource.TraceEvent(TraceEventType.Error, 0, exc.ToString());
						aborted = true;

						//プロジェクトを元に戻す

						foreach (var slideData in slideDataList)
						{
							Project.SlideList.Remove(slideData);
						}
						Project.RecordSummaryList.Remove(summary);

						try
						{
							if (File.Exists(recordSummariesFilePath))
							{
								File.Delete(recordSummariesFilePath);
							}
						}
						catch
						{
						}
					}
				}
			}

			// If the camera was set up but never started, because preparation failed or timed out,
			// the partly written .wmv is removed; the handler added in InitializeRecording is
			// removed either way.
			if (Thread.VolatileRead(ref m_recordingVideo) == 1)
			{
				if (Thread.VolatileRead(ref m_recordingVideoStarted) != 1)
				{
					try { File.Delete(Path.ChangeExtension(logFilePath, CaptureVideoFileExtension)); }
					catch { }
				}
				VideoCapturer.Instance.PrepareRecordingCompleted -= VideoCapturer_PrepareRecordingCompleted;
			}
			// Both events were created by InitializeRecording for this session and are disposed
			// here whatever the outcome.
			m_videoRecordingStartWaitEvent.Dispose();
			m_countDownWaitEvent.Dispose();

			if (!aborted && !canceled)
			{
				//記録終了

				if (captureVideoError != 0)
				{
					// The HRESULT is traced in hex, so 255 is written as FF.
					ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, "動画の記録エラー HRESULT[" + captureVideoError.ToString("X") + "]");

					try
					{
						File.Delete(Path.ChangeExtension(logFilePath, CaptureVideoFileExtension));
					}
					catch
					{
					}

					// The gaze log and slides stay; only the video file is removed before the user
					// is told.
					ShowMessageBox(global::Bririvia.Keyboard.Properties.Resources.VideoRecordingError, MessageBoxButton.OK);
				}
			}
			else
			{
				//記録を中断する場合はファイルを削除
				try
				{
					// For a cancel or abort, the log, video and slide folder of this session are
					// all removed, each delete failure being ignored.
					if (File.Exists(logFilePath))
						File.Delete(logFilePath);
				}
				catch
				{
				}

				try
				{
					string videoFilePath = Path.ChangeExtension(logFilePath, CaptureVideoFileExtension);

					if (File.Exists(videoFilePath))
						File.Delete(videoFilePath);
				}
				catch
				{
				}

				try
				{
					if (Directory.Exists(slideDataFolder))
						Directory.Delete(slideDataFolder, true);
				}
				catch
				{
				}

				if (aborted)
				{
					// A generic error is shown only for aborts the user did not choose by
					// declining to record without video.
					if (Thread.VolatileRead(ref m_screenCaptureThreadAbortedForVideoRecodingError) == 0)
						ShowMessageBox(global::Bririvia.Keyboard.Properties.Resources.RecordingError, MessageBoxButton.OK);
				}
			}
		}

		/// <summary>
		/// Runs on its own thread. It shows the camera preparation and countdown on the dispatcher,
		/// then saves a full-screen JPEG every DesktopCaptureSpan ms into baseFolderPath until
		/// m_stopScreenCaptureThread is set. Any exception sets m_screenCaptureThreadErrorAborted,
		/// which ends the session as aborted, and m_firstScreenCaptured, which RecordData waits for.
		/// </summary>
		void ScreenCaptureThreadProc(object arg)
		{
			// Arg is the folder and list passed by RecordData; the list is written only here until
			// RecordData joins this thread.
			var args = (Tuple<string, List<SlideDataBase>>)arg;
			string baseFolderPath = args.Item1;
			IList<SlideDataBase> slideDataList = args.Item2;

			try
			{
				{
					bool recordingStarted = false;

					if (Thread.VolatileRead(ref m_recordingVideo) == 1)
					{
						// Invoke runs synchronously on the UI thread, so recordingStarted and the
						// abort flag are already set when the checks below read them.
						Dispatcher.Invoke(new Action(() =>
						{
							if (m_preparingCameraWindow == null)
							{
								m_preparingCameraWindow = new PreparingCameraWindow();
								m_preparingCameraWindow.Closed += PreparingCameraWindow_Closed;
							}

							m_preparingCameraWindow.ShowWithPrepareringCameraMessage();

							try
							{
								// Only begins preparation; completion comes later through
								// VideoCapturer_PrepareRecordingCompleted.
								VideoCapturer.Instance.PrepareRecording();
								recordingStarted = true;
								Thread.VolatileWrite(ref m_recordingVideoStarted, 1);
							}
							catch (Exception exc)
							{
								ApplicationTraceSource.TraceEvent(TraceEventType.Error, 0, exc.ToString());

								if (m_preparingCameraWindow != null)
								{
									m_preparingCameraWindow.Close();
								}

								if (MessageBox.Show(global::Bririvia.Keyboard.Properties.Resources.ConfirmStartRecordingWithoutVideoRecording, global::Bririvia.Keyboard.Properties.Resources.ApplicationName, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
								{
									// Declining sets both flags so RecordData's spin ends and it
									// treats the session as aborted.
									Thread.VolatileWrite(ref m_screenCaptureThreadAbortedForVideoRecodingError, 1);
									Thread.VolatileWrite(ref m_firstScreenCaptured, 1);
								}
							}
						}), DispatcherPriority.Normal);

						if (Thread.VolatileRead(ref m_screenCaptureThreadAbortedForVideoRecodingError) != 0)
						{
							return;
						}

						//カメラの準備がタイムアウトしたら

						if (recordingStarted)
							if (!m_videoRecordingStartWaitEvent.WaitOne(Settings.Default.PrepareCameraTimeout))
							{
								Dispatcher.Invoke(new Action(() =>
								{
									// Claims the result as 2 only if the completion handler has
									// not already run; otherwise nothing happens here.
									if (m_prepareCameraResult == 0)
									{
										m_prepareCameraResult = 2;

										// Clearing m_recordingVideoStarted keeps the countdown
										// handler from starting video and RecordData from stopping
										// it again.
										VideoCapturer.Instance.StopRecording();
										Thread.VolatileWrite(ref m_recordingVideoStarted, 0);

										if (MessageBox.Show(m_preparingCameraWindow, global::Bririvia.Keyboard.Properties.Resources.ConfirmStartRecordingWithoutVideoRecording, global::Bririvia.Keyboard.Properties.Resources.ApplicationName, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
										{
											int countDown = Thread.VolatileRead(ref m_countDownTimeBeforeRecording);

											if (countDown > 0)
											{
												m_countDownWaitEvent.Reset();

												m_preparingCameraWindow.CountDownCompleted += PreparingCameraWindow_CountDownCompleted;
												m_preparingCameraWindow.CountDown(countDown);

												// Returns from the lambda only; the countdown
												// handler will later open the gate this thread waits
												// on.
												return;
											}

											if (m_preparingCameraWindow != null)
											{
												m_preparingCameraWindow.Close();
												Thread.Sleep(200);
											}

											// With no countdown the gate is still signalled from
											// InitializeRecording, so capture continues at once.
											return;
										}
										else
										{
											if (m_preparingCameraWindow != null)
											{
												m_preparingCameraWindow.Close();
											}

											Thread.VolatileWrite(ref m_screenCaptureThreadAbortedForVideoRecodingError, 1);
											Thread.VolatileWrite(ref m_firstScreenCaptured, 1);
										}
									}
								}), DispatcherPriority.Send);

								if (Thread.VolatileRead(ref m_screenCaptureThreadAbortedForVideoRecodingError) != 0)
								{
									return;
								}
							}
					}

					// Without video, a countdown is shown here, and its completion handler opens
					// the gate closed just before.
					if (!recordingStarted && Thread.VolatileRead(ref m_countDownTimeBeforeRecording) > 0)
					{
						m_countDownWaitEvent.Reset();
						Dispatcher.Invoke(new Action(() =>
						{
							if (m_preparingCameraWindow == null)
							{
								m_preparingCameraWindow = new PreparingCameraWindow();
								m_preparingCameraWindow.CountDownCompleted += PreparingCameraWindow_CountDownCompleted;
								m_preparingCameraWindow.Closed += PreparingCameraWindow_Closed;
							}

							m_preparingCameraWindow.ShowWithCountDown(Thread.VolatileRead(ref m_countDownTimeBeforeRecording));
						}), DispatcherPriority.Normal);
					}
				}

				// Opens at once when no countdown was set up; otherwise waits for
				// PreparingCameraWindow_CountDownCompleted.
				m_countDownWaitEvent.WaitOne();

				Point position = new Point(0, 0);
				// Captures the whole primary screen, sized by SM_CXSCREEN and SM_CYSCREEN.
				Size size = new Size(Win32Imports.GetSystemMetrics(Win32Imports.SystemMetricValues.SM_CXSCREEN),
										Win32Imports.GetSystemMetrics(Win32Imports.SystemMetricValues.SM_CYSCREEN));

				var capturedScreen = ScreenCapture.CaptureScreen(position, size);

				DateTime lastTime = DateTime.Now;
				// Set right after the first capture, before it is saved, so RecordData starts
				// logging at the time of the first slide.
				Thread.VolatileWrite(ref m_firstScreenCaptured, 1);

				// Slides are numbered from the list count, giving Screen1.jpg, Screen2.jpg and so
				// on.
				string filePath = Path.Combine(baseFolderPath, "Screen" + (slideDataList.Count + 1) + ".jpg");

				MiscHelper.SaveImage(filePath, capturedScreen, Settings.Default.DesktopCaptureSize, Settings.Default.DesktopCaptureQuality);

				var imageSlideData = new ImageSlideData() { InternalPath = filePath };

				slideDataList.Add(imageSlideData);

				while (Thread.VolatileRead(ref m_stopScreenCaptureThread) == 0)
				{
					// Spins with Sleep(0) until DesktopCaptureSpan ms have passed: with a span of
					// 1000 and 400 ms elapsed, 600 is still positive and it keeps waiting.
					if (Settings.Default.DesktopCaptureSpan - (int)(DateTime.Now - lastTime).TotalMilliseconds > 0)
					{
						Thread.Sleep(0);
						continue;
					}

					// Checked again after the wait so no extra slide is taken once stop has been
					// requested.
					if (Thread.VolatileRead(ref m_stopScreenCaptureThread) != 0)
						break;

					{
						capturedScreen = ScreenCapture.CaptureScreen(position, size);

						DateTime now = DateTime.Now;

						// Each slide's DisplayTime is the time until the next capture: last at
						// 10.0 s and now at 11.2 s gives 1.2.
						imageSlideData.DisplayTime = (now - lastTime).TotalSeconds;

						lastTime = DateTime.Now;

						filePath = Path.Combine(baseFolderPath, "Screen" + (slideDataList.Count + 1) + ".jpg");

						MiscHelper.SaveImage(filePath, capturedScreen, Settings.Default.DesktopCaptureSize, Settings.Default.DesktopCaptureQuality);

						imageSlideData = new ImageSlideData() { InternalPath = filePath };

						slideDataList.Add(imageSlideData);

						GC.Collect();
					}
				}

				// The final slide lasts until the stop time RecordData stored just before
				// requesting the stop.
				imageSlideData.DisplayTime = (new DateTime(Thread.VolatileRead(ref m_loggingStopTime)) - lastTime).TotalSeconds;

			}
			catch (Exception exc)
			{
				// Setting m_firstScreenCaptured too keeps RecordData from spinning forever when
				// the failure comes before the first screenshot.
				Thread.VolatileWrite(ref m_screenCaptureThreadErrorAborted, 1);
				Thread.VolatileWrite(ref m_firstScreenCaptured, 1);
				ApplicationTraceSource.TraceEvent(TraceEventType.Error, 0, exc.ToString());
			}
		}

		/// <summary>
		/// Unhooks both handlers and clears the field, so the next session creates a fresh window.
		/// </summary>
		private void PreparingCameraWindow_Closed(object sender, EventArgs e)
		{
			m_preparingCameraWindow.CountDownCompleted -= PreparingCameraWindow_CountDownCompleted;

			m_preparingCameraWindow.Closed -= PreparingCameraWindow_Closed;
			m_preparingCameraWindow = null;
		}

		/// <summary>
		/// Does nothing if logging is already on; otherwise starts a new log with the screen
		/// resolution and asks the TM5 client, if connected, for fixed points and detail data.
		/// </summary>
		public void StartLogging()
		{
			lock (m_lockObj)
			{
				if (!m_logging)
				{
					m_startTimeStamp = null;

					m_logging = true;

					m_logData = new EyeGazeLogData();
					m_logData.LogDateTime = DateTime.Now;

					m_logData.DisplayResolution = new System.Windows.Size(Win32Imports.GetSystemMetrics(Win32Imports.SystemMetricValues.SM_CXSCREEN), Win32Imports.GetSystemMetrics(Win32Imports.SystemMetricValues.SM_CYSCREEN));

					if (m_tm5Client != null)
					{
						// Without a TM5 client the log still gets created and saved, but no
						// samples are added.
						m_tm5Client.CalculateFixedPoint(true);
						m_tm5Client.SetEyeDetailDataRequired(true);
					}
				}
			}
		}

		/// <summary>
		/// Saves only if logging was on, after turning off the TM5 detail data so no further
		/// samples arrive for this log.
		/// </summary>
		public void StopLogging(string dataFilePath)
		{
			lock (m_lockObj)
			{
				if (m_logging)
				{
					if (m_tm5Client != null)
					{
						m_tm5Client.CalculateFixedPoint(false);
						m_tm5Client.SetEyeDetailDataRequired(false);
					}

					m_logging = false;

					EyeGazeLogData.Save(dataFilePath, m_logData);
				}
			}
		}

		/// <summary>
		/// Adds the sample's gaze position, fixation point and eye position to the log, each only
		/// if present, timed from the session's first sample.
		/// </summary>
		private void TM5Client_ReportEyeDetailData(object sender, ReportEyeDetailDataEventArgs e)
		{
			lock (m_lockObj)
			{
				if (m_logging)
				{
					//開始位置を基準のタイムスタンプにする

					if (!m_startTimeStamp.HasValue)
						m_startTimeStamp = e.Data.TimeStamp;

					var fromStartTime = e.Data.TimeStamp - m_startTimeStamp.Value;

					// The first sample sets the base and has offset 0, so it is dropped: stamps of
					// 100.0 and 100.5 log only the second, at 0.5.
					if (fromStartTime > 0)
					{
						if (e.Data.GazePosition != null)
							m_logData.GazePointLogs.Add(GazePointLog.Create(e.Data.GazePosition, fromStartTime));

						if (e.Data.FixationPoint != null)
							m_logData.FixedPointLogs.Add(FixedPointLog.Create(e.Data.FixationPoint, fromStartTime));

						if (e.Data.EyePosition != null)
							m_logData.EyePositionLogs.Add(EyePositionLog.Create(e.Data.EyePosition, fromStartTime));
					}
				}
			}
		}

		/// <summary>
		/// Combines the timestamped .ecrc name with the project's _Records folder.
		/// </summary>
		static string GetLogFilePath(string projectFilePath, RecordSummary summary)
		{
			string fileName = String.Format(CultureInfo.InvariantCulture, RecordDataFileNameFormat, summary.RecordTime);

			return Path.Combine(GetProjectRecordDataFolderPath(projectFilePath), fileName);
		}

		/// <summary>
		/// For a project file briviLioRC.ecrcproj, gives briviLioRC_Records in the same folder.
		/// </summary>
		internal static string GetProjectRecordDataFolderPath(string projectFilePath)
		{
			string projectFolder = Path.GetDirectoryName(projectFilePath);
			string projectName = Path.GetFileNameWithoutExtension(projectFilePath);

			return Path.Combine(projectFolder, projectName + RecordFolderNameSuffix);
		}

		/// <summary>
		/// For briviLioRC.ecrcproj, gives briviLioRC_Slides in the same folder; version 1 projects
		/// write slides directly into it.
		/// </summary>
		internal static string GetProjectSlideDataFolderPath(string projectFilePath)
		{
			string projectFolder = Path.GetDirectoryName(projectFilePath);
			string projectName = Path.GetFileNameWithoutExtension(projectFilePath);

			return Path.Combine(projectFolder, projectName + SlideResourcesFolderNameSuffix);
		}

		/// <summary>
		/// Puts a per-session folder named from RecordTime inside the _Slides folder, used by
		/// version 2 and later projects.
		/// </summary>
		internal static string GetSlideRecordFolderPath(string projectFilePath, RecordSummary summary)
		{
			string folderName = String.Format(CultureInfo.InvariantCulture, DesktopImageFolderFormat, summary.RecordTime);
			return Path.Combine(GetProjectSlideDataFolderPath(projectFilePath), folderName);
		}
	}
}
