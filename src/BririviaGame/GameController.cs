/*
 * Turns client requests into timed per-slot output values for the adapter, and runs a worker
 * thread that merges those values with the physical controller's input. Each public setter splits
 * a flag mask into single elements and asks GetOperationStartAvailableTime for the earliest
 * allowed start. AddElementOperation then queues timed outputs under m_lockObject and updates that
 * slot's GameElementState. The worker is started by Initialize and stopped by Uninitialize; each
 * cycle it dispatches due outputs, reads the device, optionally records input changes, writes the
 * clamped sum, arms hold timers and schedules the next step of each running repeat combo.
 * Initialize must succeed before any other call, because the state arrays, locks and lists are
 * created there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Bririvia.Keyboard;

namespace Bririvia.Game {
	/// <summary>
	/// Process-wide singleton: Instance creates it on first access, and Initialize and Uninitialize
	/// reference-count its use, so every successful Initialize needs a matching Uninitialize.
	/// </summary>
	internal class GameController : IDisposable {
		/// <summary>
		/// Sentinel setting value meaning flip. AddElementOperation and
		/// GetOperationStartAvailableTime resolve it to 100 when the tracked value is 0 and to 0
		/// otherwise, so it never reaches the device; 127 lies outside the -100..100 range the
		/// worker clamps to.
		/// </summary>
		private const sbyte ToggleControllerElementValue = 127;

		/// <summary>
		/// Minimum hold times in milliseconds: a press lasts at least 40 ms before its release, and
		/// a release lasts at least 20 ms before the next press, so re-pressing a held button takes
		/// at least 60 ms.
		/// </summary>
		private const int PressKeepTime = 40;
		private const int ReleaseKeepTime = 20;

		private static GameController s_instance = null;

		public static GameController Instance {
			get {
				return s_instance != null ? s_instance : ( s_instance = new GameController() );
			}
		}


		private TitanOneDevice m_device = null;

		private int m_initCount = 0;
		private object m_initLock = null;



		/// <summary>
		/// Bitmask of elements whose most recent requested value is non-zero. It is updated at
		/// request time rather than when outputs reach the device, and every public setter returns
		/// it.
		/// </summary>
		GameControllerElements m_operatingElements;

		/// <summary>
		/// Values the clients want per slot. The worker sets them as queued outputs come due and
		/// adds them to the physical input before writing.
		/// </summary>
		private sbyte[] m_clientOperationOutputData = null;

		/// <summary>
		/// m_outputData holds the last values written; after a write, m_previousOutputData is
		/// compared with it to find slots that just changed so their hold timers can be armed.
		/// </summary>
		private sbyte[] m_outputData = null;
		private sbyte[] m_previousOutputData = null;
		/// <summary>
		/// Per-slot scheduling state (current requested value, last press and last release
		/// outputs), indexed by GetControllerElementOutputIndex. It reflects what has been queued,
		/// which can be ahead of what has been sent.
		/// </summary>
		private GameElementState[] m_elementStates = null;
		/// <summary>
		/// Pending timed outputs, guarded by m_lockObject. Several may wait for the same slot, and
		/// the worker dispatches at most one per slot per cycle.
		/// </summary>
		private List<GemeControllerOutput> m_outputDataList = null;
		private List<AddNextComboInputData> m_addNextComboInputDataList = null;
		/// <summary>
		/// Repeat combo tables keyed by ID, guarded by m_comboDictionayLock. The index table holds
		/// the step last issued, or -1 when the combo is registered but not running.
		/// </summary>
		private Dictionary<UInt32, ComboData[]> m_comboDictionay = null;
		private Dictionary<UInt32, int> m_comboIndexDictionay = null;
		private UInt32 m_comboID = 0;
		private object m_comboDictionayLock = null;




		private Thread m_thread = null;
		private ManualResetEvent m_outputDataWaitEvent = null;
		/// <summary>
		/// Exit flag for the worker, read and written with Thread.VolatileRead and VolatileWrite; a
		/// value of 1 makes the loop end after its current cycle.
		/// </summary>
		private byte m_exitThread = 0;
		private object m_lockObject = null;

		private object m_recordingLock = null;

		/// <summary>
		/// Recording settings and the captured list, all guarded by m_recordingLock; the list
		/// exists only while m_recording is true.
		/// </summary>
		private bool m_recording = false;
		private List<ControllerInputRecordData> m_inputRecordDataList = null;

		private GameControllerElements m_recordElements = GameControllerElements.None;

		private GameControllerElements m_analogElements = GameControllerElements.None;

		private byte m_analogThreshold = 0;

		private GameController() {
			this.m_initLock = new object();
			this.m_recordingLock = new object();
		}

		~GameController() {
			this.Dispose( false );
		}

		public void Dispose() {
			this.Dispose( true );
			GC.SuppressFinalize( this );
		}

		/// <summary>
		/// Forcing the count to 0 makes the following Uninitialize decrement it to -1, which is not
		/// above 0, so the worker and device are shut down even if other callers still hold an
		/// Initialize.
		/// </summary>
		protected void Dispose( bool disposing ) {
			this.m_initCount = 0;
			this.Uninitialize();
		}


		/// <summary>
		/// Reference-counted start: while the count is above 0, a further call only increments it.
		/// The first call opens the device, allocates all shared state and starts the worker. Any
		/// exception is traced and false is returned, with the count left unchanged.
		/// </summary>
		public bool Initialize() {
			lock ( this.m_initLock ) {
				if ( 0 < this.m_initCount ) {
					++this.m_initCount;
					return true;
				}

				try {
					TitanOneDevice device = new TitanOneDevice();
					device.Initialize();
					this.m_device = device;

					this.m_elementStates = new GameElementState[ TitanOneDevice.GCAPI_OUTPUT_TOTAL ];
					for ( int i = 0; i < TitanOneDevice.GCAPI_OUTPUT_TOTAL; ++i ) {
						this.m_elementStates[ i ] = new GameElementState();
					}

					this.m_clientOperationOutputData = new sbyte[ TitanOneDevice.GCAPI_OUTPUT_TOTAL ];
					this.m_outputData = new sbyte[ TitanOneDevice.GCAPI_OUTPUT_TOTAL ];
					this.m_previousOutputData = new sbyte[ TitanOneDevice.GCAPI_OUTPUT_TOTAL ];

					this.m_outputDataList = new List<GemeControllerOutput>();
					this.m_lockObject = new object();

					this.m_addNextComboInputDataList = new List<AddNextComboInputData>();
					this.m_comboDictionay = new Dictionary<UInt32, ComboData[]>();
					this.m_comboIndexDictionay = new Dictionary<UInt32, int>();
					this.m_comboDictionayLock = new object();

					this.m_outputDataWaitEvent = new ManualResetEvent( false );
					// Cleared before the thread starts so that a previous Uninitialize's exit flag
					// does not stop the new worker at once.
					Thread.VolatileWrite( ref this.m_exitThread, 0 );
					this.m_thread = new Thread( new ThreadStart( this.ThreadProc ) );
					this.m_thread.Start();

					++this.m_initCount;

					return true;
				}
				catch ( Exception ex ) {
					ApplicationTraceSource.TraceEvent( TraceEventType.Error, 0, ex.ToString() );
				}
				return false;
			}
		}

		/// <summary>
		/// Each call undoes one Initialize. Only when the count falls to 0 or below does it raise
		/// the exit flag, wait for the worker with Join and then close the device. Joining before
		/// m_device.Uninitialize means no worker cycle is still reading or writing the device when
		/// it closes.
		/// </summary>
		public void Uninitialize() {
			lock ( this.m_initLock ) {
				--this.m_initCount;
				if ( 0 < this.m_initCount ) {
					return;
				}
				Thread.VolatileWrite( ref this.m_exitThread, 1 );
				if ( this.m_outputDataWaitEvent != null ) {
					this.m_outputDataWaitEvent.Set();
				}
				if ( this.m_thread != null ) {
					this.m_thread.Join();
					this.m_thread = null;
				}
				if ( this.m_device != null ) {
					this.m_device.Uninitialize();
					this.m_device = null;
				}
			}
		}


		/// <summary>
		/// Worker loop, running roughly every 10 ms: dispatch due outputs, read the device, record
		/// input changes, write the merged values, arm hold timers, then schedule due repeat combo
		/// steps. pressStartTimeArray controls when a slot may take its next client value;
		/// releaseStartTimeArray controls when its written value may change again.
		/// </summary>
		private void ThreadProc() {
			DateTime[] pressStartTimeArray = new DateTime[ TitanOneDevice.GCAPI_OUTPUT_TOTAL ];
			DateTime[] releaseStartTimeArray = new DateTime[ TitanOneDevice.GCAPI_OUTPUT_TOTAL ];
			List<GemeControllerOutput> controllerOutputList = new List<GemeControllerOutput>();
			GameControllerElements[] gameControllerElementArray = this.GetControllerElements( ~GameControllerElements.None ).ToArray();
			DateTime? recordStartTime = null;
			TitanOneDevice.ControllerInput[] previousControllerInputs = null;


			while ( Thread.VolatileRead( ref this.m_exitThread ) == 0 ) {
				DateTime now = DateTime.Now;

				// An output is taken only if its slot has not already been taken this cycle, its
				// ExecuteTime has come and the slot's hold gate has passed; otherwise it stays
				// queued in order. Example: a press and a release for slot 18 that are both due
				// move one per cycle, and the release goes only after the press has held 40 ms.
				lock ( this.m_lockObject ) {
					byte[] controllerOutputLockArray = new byte[ TitanOneDevice.GCAPI_OUTPUT_TOTAL ];
					for ( int i = 0; i < this.m_outputDataList.Count; ) {
						int outputDataIndex = this.m_outputDataList[ i ].OutputDataIndex;
						if ( ( controllerOutputLockArray[ outputDataIndex ] == 0 ) && ( this.m_outputDataList[ i ].ExecuteTime <= now ) && ( pressStartTimeArray[ outputDataIndex ] <= now ) ) {
							controllerOutputList.Add( this.m_outputDataList[ i ] );
							this.m_outputDataList.RemoveAt( i );
							controllerOutputLockArray[ outputDataIndex ] = 1;
						}
						else {
							++i;
						}
					}
					// Reset once the queue drains; AddOutput sets it again.
					if ( 0 == this.m_outputDataList.Count ) {
						this.m_outputDataWaitEvent.Reset();
					}
				}

				if ( 0 < controllerOutputList.Count ) {
					foreach ( GemeControllerOutput output in controllerOutputList ) {
						// A dispatched value stays in its slot until another output for that slot
						// comes due.
						this.m_clientOperationOutputData[ output.OutputDataIndex ] = output.Value;
					}
				}

				TitanOneDevice.GCAPI_REPORT report = this.m_device.Read();

				lock ( this.m_recordingLock ) {
					// A change is recorded when an element's value differs from the previous
					// cycle's report. Before comparing, values whose magnitude is below
					// m_analogThreshold become 0, and non-analog elements are reduced to 0 or 100.
					// The first cycle after recording starts only stores the baseline. Example
					// with threshold 10: a stick moving from 7 to 12 is recorded as a change from
					// 0 to 12.
					if ( this.m_recording ) {
						if ( previousControllerInputs != null ) {
							foreach ( GameControllerElements element in gameControllerElementArray ) {
								if ( ( this.m_recordElements & element ) == element ) {
									int index = this.GetControllerElementOutputIndex( element );
									TitanOneDevice.ControllerInput input = report.Inputs[ index ];
									TitanOneDevice.ControllerInput previousInput = previousControllerInputs[ index ];
									int previousValue = 	( Math.Abs( previousInput.Value ) >= this.m_analogThreshold ) ? previousInput.Value : 0;
									int value = ( Math.Abs( input.Value ) >= this.m_analogThreshold ) ? input.Value : 0;
									if ( ( this.m_analogElements & element ) == 0 ) {
										previousValue = ( previousValue > 0 ) ? 100 : 0;
										value = ( value > 0 ) ? 100 : 0;
									}
									if ( previousValue != value ) {
										// The clock starts at the first recorded change, so the
										// first entry always has TimeStamp 0 and later entries are
										// milliseconds after it.
										if ( recordStartTime == null ) {
											recordStartTime = now;
										}
										ControllerInputRecordData recordData = new ControllerInputRecordData();
										recordData.Element = element;
										recordData.Value = ( sbyte ) value;
										recordData.TimeStamp = ( int ) ( now - ( DateTime ) recordStartTime ).TotalMilliseconds;
										this.m_inputRecordDataList.Add( recordData );
									}
								}
							}
						}
						previousControllerInputs = report.Inputs;
					}
					else {
						// Clearing these when recording stops makes the next recording take a
						// fresh baseline and restart its clock.
						recordStartTime = null;
						previousControllerInputs = null;
					}
				}

				bool write = false;
				// Each slot writes the client value plus the physical input, clamped to -100..100;
				// for example, a client 100 plus a physical 30 gives 100. A slot changes only
				// after its release gate has passed; a blocked change is recomputed next cycle,
				// not lost.
				for ( int i = 0; i < TitanOneDevice.GCAPI_INPUT_TOTAL; ++i ) {
					sbyte outputValue = ( sbyte ) Math.Max( -100, Math.Min( ( this.m_clientOperationOutputData[ i ] + report.Inputs[ i ].Value ), 100 ) );
					if ( ( this.m_outputData[ i ] != outputValue ) && ( releaseStartTimeArray[ i ] <= now ) ) {
						this.m_outputData[ i ] = outputValue;
						write = true;
					}
				}
				// The full array is written every cycle, whether or not anything changed.
				this.m_device.Write( this.m_outputData );

				// After a change, every slot just dispatched and every slot whose written value
				// changed gets a gate: 40 ms from now if its value is now non-zero, 20 ms if it is
				// now zero. Analog slots get no gates, so sticks and triggers can move every
				// cycle.
				if ( write ) {
					now = DateTime.Now;
					DateTime pressStartTime = now.AddMilliseconds( PressKeepTime );
					DateTime releaseStartTime = now.AddMilliseconds( ReleaseKeepTime );
					foreach ( GemeControllerOutput output in controllerOutputList ) {
						if ( !this.IsAnalogElementOutputIndex( output.OutputDataIndex ) ) {
							pressStartTimeArray[ output.OutputDataIndex ] = ( this.m_clientOperationOutputData[ output.OutputDataIndex ] != 0 ) ? pressStartTime : releaseStartTime;
						}
					}
					for ( int i = 0; i < this.m_outputData.Length; ++i ) {
						if ( this.m_previousOutputData[ i ] != this.m_outputData[ i ] ) {
							this.m_previousOutputData[ i ] = this.m_outputData[ i ];
							if ( !this.IsAnalogElementOutputIndex( i ) ) {
								releaseStartTimeArray[ i ] = ( this.m_outputData[ i ] != 0 ) ? pressStartTime : releaseStartTime;
							}
						}
					}
					Thread.Sleep( 10 );
				}
				else if ( 0 < controllerOutputList.Count ) {
					now = DateTime.Now;
					DateTime pressStartTime = now.AddMilliseconds( PressKeepTime );
					DateTime releaseStartTime = now.AddMilliseconds( ReleaseKeepTime );
					foreach ( GemeControllerOutput output in controllerOutputList ) {
						if ( !this.IsAnalogElementOutputIndex( output.OutputDataIndex ) ) {
							pressStartTimeArray[ output.OutputDataIndex ] = ( this.m_clientOperationOutputData[ output.OutputDataIndex ] != 0 ) ? pressStartTime : releaseStartTime;
						}
					}
					Thread.Sleep( 10 );
				}
				else {
					Thread.Sleep( 10 );
				}
				controllerOutputList.Clear();

				// Handles due combo steps. It advances the combo's index with wraparound, folds a
				// step that has no target elements into the next one by adding its WaitTime, and
				// queues that step. Example: for a 3-step combo at index 2, the next index wraps
				// to 0; if step 0 has no targets and waits 100 ms, step 1 is queued with 100 ms
				// extra. An entry for a stopped or unregistered combo is dropped without queueing.
				lock ( this.m_comboDictionayLock ) {
					for ( int i = 0; i < this.m_addNextComboInputDataList.Count; ) {
						if ( this.m_addNextComboInputDataList[ i ].ExecuteTime <= now ) {
							UInt32 comboID = this.m_addNextComboInputDataList[ i ].ComboID;
							if ( this.m_comboIndexDictionay.ContainsKey( comboID ) ) {
								int index = this.m_comboIndexDictionay[ comboID ];
								if ( 0 <= index ) {
									ComboData[] comboInputs = this.m_comboDictionay[ comboID ];
									++index;
									if ( comboInputs.Length <= index ) {
										index = 0;
									}

									UInt32 additionalWaitTime = 0;
									if ( ( ( comboInputs[ index ].TargetElements == null ) || ( comboInputs[ index ].TargetElements.Length <= 0 ) ) ) {
										additionalWaitTime = comboInputs[ index ].WaitTime;
										++index;
										if ( comboInputs.Length <= index ) {
											index = 0;
										}
									}
									// AddComboElementOperation takes m_comboDictionayLock again
									// while this loop holds it; this works because Monitor locks
									// are reentrant on the same thread.
									this.AddComboElementOperation( comboID, comboInputs[ index ], additionalWaitTime );

									this.m_comboIndexDictionay[ comboID ] = index;
								}
							}
							this.m_addNextComboInputDataList.RemoveAt( i );
						}
						else {
							++i;
						}
					}
				}
			}
		}



		/// <summary>
		/// Both overloads queue under m_lockObject and signal the event, so the worker sees the new
		/// outputs on its next cycle.
		/// </summary>
		private void AddOutput( GemeControllerOutput output ) {
			lock ( this.m_lockObject ) {
				this.m_outputDataList.Add( output );
				this.m_outputDataWaitEvent.Set();
			}
		}
		private void AddOutput( IEnumerable<GemeControllerOutput> outputs ) {
			lock ( this.m_lockObject ) {
				this.m_outputDataList.AddRange( outputs );
				this.m_outputDataWaitEvent.Set();
			}
		}

		/// <summary>
		/// All elements in the mask start together at the latest time any of them is free, so one
		/// held button delays the others too.
		/// </summary>
		public GameControllerElements SetElementValue( GameControllerElements targetElements, sbyte value ) {
			IEnumerable<GameControllerElements> controllerElements = this.GetControllerElements( targetElements );
			DateTime executeTime = this.GetOperationStartAvailableTime( controllerElements, value );
			foreach ( GameControllerElements controllerElement in controllerElements ) {
				this.AddElementOperation( controllerElement, value, executeTime );
			}
			return this.m_operatingElements;
		}

		/// <summary>
		/// Two passes: the first finds the latest start time across all elements and values, and
		/// the second queues every element at that single time so they change in the same cycle.
		/// Missing values default to 0, which is a release.
		/// </summary>
		public GameControllerElements SetElementValues( GameControllerElements[] targetElements, sbyte[] values ) {
			DateTime executeTime = DateTime.Now;
			for ( int elementIndex = 0; elementIndex < targetElements.Length; ++elementIndex ) {
				IEnumerable<GameControllerElements> controllerElements = this.GetControllerElements( targetElements[ elementIndex ] );
				sbyte value = 0;
				if ( elementIndex < values.Length ) {
					value = values[ elementIndex ];
				}
				DateTime elementExecuteTime = this.GetOperationStartAvailableTime( controllerElements, value );
				if ( executeTime < elementExecuteTime ) {
					executeTime = elementExecuteTime;
				}
			}
			for ( int elementIndex = 0; elementIndex < targetElements.Length; ++elementIndex ) {
				IEnumerable<GameControllerElements> controllerElements = this.GetControllerElements( targetElements[ elementIndex ] );
				sbyte value = 0;
				if ( elementIndex < values.Length ) {
					value = values[ elementIndex ];
				}
				foreach ( GameControllerElements controllerElement in controllerElements ) {
					this.AddElementOperation( controllerElement, value, executeTime );
				}
			}
			return this.m_operatingElements;
		}

		/// <summary>
		/// Queues a press and its release for each element, with a hold of at least PressKeepTime.
		/// Example: a start at T with 200 ms gives the value at T and 0 at T+200, while 10 ms still
		/// gives a 40 ms press.
		/// </summary>
		public GameControllerElements SetElementValueFor( GameControllerElements targetElements, sbyte value, int milliseconds ) {
			IEnumerable<GameControllerElements> controllerElements = this.GetControllerElements( targetElements );
			DateTime executeTime = this.GetOperationStartAvailableTime( controllerElements, value );
			DateTime releaseStartTime = executeTime.AddMilliseconds( Math.Max( GameController.PressKeepTime, milliseconds ) );
			foreach ( GameControllerElements controllerElement in controllerElements ) {
				this.AddElementOperation( controllerElement, value, executeTime );
				this.AddElementOperation( controllerElement, 0, releaseStartTime );
			}
			return this.m_operatingElements;
		}

		/// <summary>
		/// Like SetElementValues, but every element is released together, max(40, milliseconds)
		/// after the shared start.
		/// </summary>
		public GameControllerElements SetElementValuesFor( GameControllerElements[] targetElements, sbyte[] values, int milliseconds ) {
			DateTime executeTime = DateTime.Now;
			for ( int elementIndex = 0; elementIndex < targetElements.Length; ++elementIndex ) {
				IEnumerable<GameControllerElements> controllerElements = this.GetControllerElements( targetElements[ elementIndex ] );
				sbyte value = 0;
				if ( elementIndex < values.Length ) {
					value = values[ elementIndex ];
				}
				DateTime elementExecuteTime = this.GetOperationStartAvailableTime( controllerElements, value );
				if ( executeTime < elementExecuteTime ) {
					executeTime = elementExecuteTime;
				}
			}
			DateTime releaseStartTime = executeTime.AddMilliseconds( Math.Max( GameController.PressKeepTime, milliseconds ) );
			for ( int elementIndex = 0; elementIndex < targetElements.Length; ++elementIndex ) {
				IEnumerable<GameControllerElements> controllerElements = this.GetControllerElements( targetElements[ elementIndex ] );
				sbyte value = 0;
				if ( elementIndex < values.Length ) {
					value = values[ elementIndex ];
				}
				foreach ( GameControllerElements controllerElement in controllerElements ) {
					this.AddElementOperation( controllerElement, value, executeTime );
					this.AddElementOperation( controllerElement, 0, releaseStartTime );
				}
			}
			return this.m_operatingElements;
		}

		/// <summary>
		/// Each element flips from its tracked value: 0 becomes 100, and any non-zero value becomes
		/// 0.
		/// </summary>
		public GameControllerElements ToggleElementValue( GameControllerElements targetElements ) {
			IEnumerable<GameControllerElements> controllerElements = this.GetControllerElements( targetElements );
			DateTime executeTime = this.GetOperationStartAvailableTime( controllerElements, GameController.ToggleControllerElementValue );
			foreach ( GameControllerElements controllerElement in controllerElements ) {
				this.AddElementOperation( controllerElement, GameController.ToggleControllerElementValue, executeTime );
			}
			return this.m_operatingElements;
		}

		/// <summary>
		/// Unlike SetElementValues, each element computes its own start time, so one element's wait
		/// does not hold back the others; missing values default to 0.
		/// </summary>
		public GameControllerElements SetAnalogElementValues( GameControllerElements[] targetElements, sbyte[] values ) {
			for ( int elementIndex = 0; elementIndex < targetElements.Length; ++elementIndex ) {
				IEnumerable<GameControllerElements> controllerElements = this.GetControllerElements( targetElements[ elementIndex ] );
				sbyte value = 0;
				if ( elementIndex < values.Length ) {
					value = values[ elementIndex ];
				}
				DateTime executeTime = this.GetOperationStartAvailableTime( controllerElements, value );
				foreach ( GameControllerElements controllerElement in controllerElements ) {
					this.AddElementOperation( controllerElement, value, executeTime );
				}
			}
			return this.m_operatingElements;
		}

		/// <summary>
		/// The first pass finds the latest time any step's element is free. The second pass adds
		/// each step's WaitTime cumulatively from that time. Example: waits of 0, 100 and 50 put
		/// the steps at +0, +100 and +150 ms. TargetElements and Values are indexed together, so
		/// Values needs at least as many entries.
		/// </summary>
		public GameControllerElements ExecuteCombo( ComboData[] comboInputs ) {
			DateTime currentTime = DateTime.Now;
			foreach ( ComboData comboInput in comboInputs ) {
				for ( int elementIndex = 0; elementIndex < ( comboInput.TargetElements?.Length ?? 0 ); ++elementIndex ) {
					DateTime executeTime = this.GetOperationStartAvailableTime( comboInput.TargetElements[ elementIndex ], comboInput.Values[ elementIndex ] );
					if ( currentTime < executeTime ) {
						currentTime = executeTime;
					}
				}
			}
			foreach ( ComboData comboInput in comboInputs ) {
				currentTime = currentTime.AddMilliseconds( comboInput.WaitTime );
				for ( int elementIndex = 0; elementIndex < ( comboInput.TargetElements?.Length ?? 0 ); ++elementIndex ) {
					this.AddElementOperation( comboInput.TargetElements[ elementIndex ], comboInput.Values[ elementIndex ], currentTime );
				}
			}
			return this.m_operatingElements;
		}

		/// <summary>
		/// IDs start at 1 and increase with each registration; the new combo is stored stopped,
		/// with index -1, until StartRepeatCombo runs it.
		/// </summary>
		public UInt32 RegisterRepeatCombo( ComboData[] comboInputs ) {
			lock ( this.m_comboDictionayLock ) {
				this.m_comboDictionay[ ++this.m_comboID ] = comboInputs;
				this.m_comboIndexDictionay[ this.m_comboID ] = -1;
				return this.m_comboID;
			}
		}

		/// <summary>
		/// Removing both table entries stops future scheduling, because the worker drops any
		/// pending next-step entry for this ID once ContainsKey fails.
		/// </summary>
		public void UnregisterRepeatCombo( UInt32 comboID ) {
			lock ( this.m_comboDictionayLock ) {
				this.m_comboIndexDictionay.Remove( comboID );
				this.m_comboDictionay.Remove( comboID );
			}
		}

		/// <summary>
		/// Starts only a stopped combo that has at least one step: it sets the index to 0 and
		/// queues step 0 outside the lock, and the worker then chains the remaining steps through
		/// m_addNextComboInputDataList. Calling it on a running combo does nothing.
		/// </summary>
		public GameControllerElements StartRepeatCombo( UInt32 comboID ) {
			ComboData comboData = null;
			lock ( this.m_comboDictionayLock ) {
				if ( this.m_comboIndexDictionay.ContainsKey( comboID ) && ( this.m_comboIndexDictionay[ comboID ] < 0 ) && ( 0 < this.m_comboDictionay[ comboID ].Length ) ) {
					this.m_comboIndexDictionay[ comboID ] = 0;
					comboData = this.m_comboDictionay[ comboID ][ 0 ];
				}
			}
			if ( comboData != null ) {
				this.AddComboElementOperation( comboID, comboData, 0 );
			}
			return this.m_operatingElements;
		}

		/// <summary>
		/// Marks the combo stopped and removes its pending next-step entries. It then queues, for
		/// each element the combo touches, the last value the step list gives that element; outputs
		/// already queued still run. Example: steps A=100 then A=0 leave A queued at 0.
		/// </summary>
		public GameControllerElements StopRepeatCombo( UInt32 comboID ) {
			ComboData[] comboInputs = null;
			lock ( this.m_comboDictionayLock ) {
				if ( this.m_comboIndexDictionay.ContainsKey( comboID ) ) {
					this.m_comboIndexDictionay[ comboID ] = -1;

					comboInputs = this.m_comboDictionay[ comboID ];

					for ( int i = 0; i < this.m_addNextComboInputDataList.Count; ++i ) {
						if ( this.m_addNextComboInputDataList[ i ].ComboID == comboID ) {
							this.m_addNextComboInputDataList.RemoveAt( i );
							--i;
						}
					}
				}
			}

			// Later steps overwrite earlier ones, so each element keeps its last value in step
			// order; None entries are skipped.
			Dictionary<GameControllerElements, sbyte> lastValue = new Dictionary<GameControllerElements, sbyte>();
			if ( comboInputs != null ) {
				foreach ( ComboData comboData in comboInputs ) {
					if ( comboData.TargetElements != null ) {
						for ( int index = 0; index < comboData.TargetElements.Length; ++index ) {
							if ( comboData.TargetElements[ index ] != GameControllerElements.None ) {
								lastValue[ comboData.TargetElements[ index ] ] = comboData.Values[ index ];
							}
						}
					}
				}
			}
			foreach ( KeyValuePair<GameControllerElements, sbyte> pair in lastValue ) {
				DateTime executeTime = this.GetOperationStartAvailableTime( pair.Key, pair.Value );
				this.AddElementOperation( pair.Key, pair.Value, executeTime );
			}
			return this.m_operatingElements;
		}

		/// <summary>
		/// Queues one step at Now plus its WaitTime plus the folded extra wait, moved later if any
		/// target element is not yet free. It records that time, so the worker issues the next step
		/// once this one has started.
		/// </summary>
		private void AddComboElementOperation( UInt32 comboID, ComboData comboData, UInt32 additionalWaitTime ) {
			DateTime executeTime = DateTime.Now.AddMilliseconds( comboData.WaitTime + additionalWaitTime );
			for ( int elementIndex = 0; elementIndex < ( comboData.TargetElements?.Length ?? 0 ); ++elementIndex ) {
				DateTime elementExecuteTime = this.GetOperationStartAvailableTime( comboData.TargetElements[ elementIndex ], comboData.Values[ elementIndex ] );
				if ( executeTime < elementExecuteTime ) {
					executeTime = elementExecuteTime;
				}
			}

			for ( int elementIndex = 0; elementIndex < ( comboData.TargetElements?.Length ?? 0 ); ++elementIndex ) {
				this.AddElementOperation( comboData.TargetElements[ elementIndex ], comboData.Values[ elementIndex ], executeTime );
			}

			lock ( this.m_comboDictionayLock ) {
				this.m_addNextComboInputDataList.Add( new AddNextComboInputData( comboID, executeTime ) );
			}
		}

		/// <summary>
		/// Splits a flag mask into each defined enum value, other than None and the AnalogElements
		/// mask, whose bits are all in the mask. Returning an array means repeated enumeration by
		/// callers gives the same sequence.
		/// </summary>
		private IEnumerable<GameControllerElements> GetControllerElements( GameControllerElements targetElements ) {
			List<GameControllerElements> controllerElements = new List<GameControllerElements>();
			foreach ( GameControllerElements element in Enum.GetValues( typeof( GameControllerElements ) ) ) {
				if ( ( element != GameControllerElements.None ) && ( element != GameControllerElements.AnalogElements ) && ( ( targetElements & element ) == element ) ) {
					controllerElements.Add( element );
				}
			}
			return controllerElements.ToArray();
		}

		private DateTime GetOperationStartAvailableTime( GameControllerElements operationElement, sbyte settingValue ) {
			return this.GetOperationStartAvailableTime( new GameControllerElements[] { operationElement }, settingValue );
		}

		/// <summary>
		/// Returns the later of now and the earliest time each element may take the value; analog
		/// elements impose no wait, and a toggle is resolved first against the tracked state.
		/// Example: a button pressed at T that is asked to release at T+10 gets T+40, and one asked
		/// to press again gets T+60.
		/// </summary>
		private DateTime GetOperationStartAvailableTime( IEnumerable<GameControllerElements> operationElements, sbyte settingValue ) {
			DateTime executeTime = DateTime.Now;
			foreach ( GameControllerElements operationElement in operationElements ) {
				int controllerElementOutputIndex = this.GetControllerElementOutputIndex( operationElement );
				GameElementState elementState = this.m_elementStates[ controllerElementOutputIndex ];
				sbyte value = settingValue;
				if ( value == GameController.ToggleControllerElementValue ) {
					value = ( elementState.Value == 0 ) ? ( sbyte ) 100 : ( sbyte ) 0;
				}

				if ( ( operationElement & GameControllerElements.AnalogElements ) == 0 ) {
					if ( elementState.Value == 0 ) {
						if ( value != 0 ) {//現状コントローラーボタンが押されていないが、新たにボタンを押す場合
							if ( elementState.LastPressData != null ) {//最後にボタンを押されていた場合は、押した時間の60msec後に実行する。
								DateTime tempTime = elementState.LastPressData.ExecuteTime.AddMilliseconds( GameController.PressKeepTime + GameController.ReleaseKeepTime );
								if ( executeTime < tempTime ) {
									executeTime = tempTime;
								}
							}
							else if ( elementState.LastReleaseData != null ) {//最後にボタンを押されていない場合は、離した時間の20msec後に実行する。
								DateTime tempTime = elementState.LastReleaseData.ExecuteTime.AddMilliseconds( GameController.ReleaseKeepTime );
								if ( executeTime < tempTime ) {
									executeTime = tempTime;
								}
							}
						}
						else {//現状コントローラーボタンが押されていないが、さらにボタンを押さない場合
							//押されていないまま処理するので何もしない。
						}
					}
					else if ( elementState.LastPressData != null ) {//現状コントローラーボタンが押されている場合
						if ( value != 0 ) {//最後にボタンを押されていた場合は、押した時間の60msec後に実行する。
							DateTime tempTime = elementState.LastPressData.ExecuteTime.AddMilliseconds( GameController.PressKeepTime + GameController.ReleaseKeepTime );
							if ( executeTime < tempTime ) {
								executeTime = tempTime;
							}
						}
						else {//ボタンを離す場合は、押した時間の40msec後に実行する。
							DateTime tempTime = elementState.LastPressData.ExecuteTime.AddMilliseconds( GameController.PressKeepTime );
							if ( executeTime < tempTime ) {
								executeTime = tempTime;
							}
						}
					}
				}
			}
			return executeTime;
		}

		/// <summary>
		/// Records the request in m_operatingElements and in the slot's GameElementState, then
		/// queues one or two outputs. Analog slots queue the new value only when it differs from
		/// the tracked one. Digital slots enforce the hold times by moving executeTime later, and a
		/// press on a button that is already pressed first queues a release.
		/// </summary>
		private void AddElementOperation( GameControllerElements operationElement, sbyte settingValue, DateTime executeTime ) {
			int outputIndex = this.GetControllerElementOutputIndex( operationElement );
			GameElementState elementState = this.m_elementStates[ outputIndex ];
			sbyte value = settingValue;
			if ( value == GameController.ToggleControllerElementValue ) {
				value = ( elementState.Value == 0 ) ? ( sbyte ) 100 : ( sbyte ) 0;
			}

			if ( value == 0 ) {
				this.m_operatingElements &= ~operationElement;
			}
			else {
				this.m_operatingElements |= operationElement;
			}

			if ( ( operationElement & GameControllerElements.AnalogElements ) != 0 ) {
				if ( elementState.Value != value ) {
					GemeControllerOutput output = null;
					if ( elementState.Value == 0 ) {
						output = new GemeControllerOutput( outputIndex, value, executeTime );
					}
					else {
						output = new GemeControllerOutput( outputIndex, value, executeTime );
					}
					this.AddOutput( output );
					elementState.Value = value;
					if ( elementState.Value == 0 ) {
						elementState.LastReleaseData = output;
					}
					else {
						elementState.LastPressData = output;
					}
				}
			}
			else {
				if ( elementState.Value == 0 ) {
					if ( value != 0 ) {//現状コントローラーボタンが押されていないが、新たにボタンを押す場合
						// Example: pressed at T with its release queued for T+400, a press requested
						// at T+60 falls before T+420. The release output's ExecuteTime becomes
						// max(T+40, T+40) = T+40, and the new press goes to T+60.
						if ( elementState.LastReleaseData != null ) {//最後に離した時間の20msec後より前に操作が割り込むと20msecなくなるので、執行時間を補正して20msecを保障する。
							DateTime tempTime = elementState.LastReleaseData.ExecuteTime.AddMilliseconds( GameController.ReleaseKeepTime );
							if ( executeTime < tempTime ) {
								if ( elementState.LastPressData != null ) {
									DateTime reduceLastPressTime = executeTime.AddMilliseconds( -1 * GameController.ReleaseKeepTime );
									DateTime pressKeepEndTime = elementState.LastPressData.ExecuteTime.AddMilliseconds( GameController.PressKeepTime );
									elementState.LastReleaseData.ExecuteTime = ( reduceLastPressTime < pressKeepEndTime ) ? pressKeepEndTime : reduceLastPressTime;
									executeTime = elementState.LastReleaseData.ExecuteTime.AddMilliseconds( GameController.ReleaseKeepTime );
								}
								else {
									executeTime = tempTime;
								}
							}
						}
						GemeControllerOutput output = new GemeControllerOutput( outputIndex, value, executeTime );
						this.AddOutput( output );
						elementState.Value = value;
						if ( elementState.Value == 0 ) {
							elementState.LastReleaseData = output;
						}
						else {
							elementState.LastPressData = output;
						}

					}
					else {//現状コントローラーボタンが押されていないが、さらにボタンを押さない場合
						//押されていないまま処理するので何もしない。
					}
				}
				else if ( elementState.LastPressData != null ) {//現状コントローラーボタンが押されている場合
					// Example: pressed at T, a new press requested at T+30 queues a release at
					// max(T+10, T+40) = T+40 and the new press at T+60.
					if ( value != 0 ) {
						//取りあえず今押しているのを離して20msec後にボタンを押す。20msecない場合は執行時間をわずかに遅らせて20msecを保障する。
						DateTime reduceExecuteTime = executeTime.AddMilliseconds( -1 * GameController.ReleaseKeepTime );
						DateTime pressKeepEndTime = elementState.LastPressData.ExecuteTime.AddMilliseconds( GameController.PressKeepTime );
						if ( reduceExecuteTime < pressKeepEndTime ) {
							reduceExecuteTime = pressKeepEndTime;
						}
						GemeControllerOutput releaseOutput = new GemeControllerOutput( outputIndex, 0, reduceExecuteTime );
						this.AddOutput( releaseOutput );
						elementState.Value = 0;
						elementState.LastReleaseData = releaseOutput;
						executeTime = reduceExecuteTime.AddMilliseconds( GameController.ReleaseKeepTime );

						GemeControllerOutput output = new GemeControllerOutput( outputIndex, value, executeTime );
						this.AddOutput( output );
						elementState.Value = value;
						if ( elementState.Value == 0 ) {
							elementState.LastReleaseData = output;
						}
						else {
							elementState.LastPressData = output;
						}
					}
					else {
						// A release is never queued earlier than 40 ms after the last press.
						DateTime tempTime = elementState.LastPressData.ExecuteTime.AddMilliseconds( GameController.PressKeepTime );
						if ( executeTime < tempTime ) {
							executeTime = tempTime;
						}

						GemeControllerOutput output = new GemeControllerOutput( outputIndex, value, executeTime );
						this.AddOutput( output );
						elementState.Value = value;
						if ( elementState.Value == 0 ) {
							elementState.LastReleaseData = output;
						}
						else {
							elementState.LastPressData = output;
						}
					}
				}
			}
		}

		/// <summary>
		/// Maps a single element to its slot in the device's output and report arrays.
		/// RightTriggerA and LeftTriggerA share slots 4 and 7 with their triggers, and any unlisted
		/// value, including a combined mask, falls back to 0, which is Home's slot.
		/// </summary>
		private int GetControllerElementOutputIndex( GameControllerElements element ) {
			int outputIndex = 0;
			switch ( element ) {
			case GameControllerElements.Home: outputIndex = 0; break;
			case GameControllerElements.Select: outputIndex = 1; break;
			case GameControllerElements.Start: outputIndex = 2; break;
			case GameControllerElements.R: outputIndex = 3; break;
			case GameControllerElements.RightTrigger: outputIndex = 4; break;
			case GameControllerElements.RightTriggerA: outputIndex = 4; break;
			case GameControllerElements.RightStick: outputIndex = 5; break;
			case GameControllerElements.L: outputIndex = 6; break;
			case GameControllerElements.LeftTrigger: outputIndex = 7; break;
			case GameControllerElements.LeftTriggerA: outputIndex = 7; break;
			case GameControllerElements.LeftStick: outputIndex = 8; break;
			case GameControllerElements.RightX: outputIndex = 9; break;
			case GameControllerElements.RightY: outputIndex = 10; break;
			case GameControllerElements.LeftX: outputIndex = 11; break;
			case GameControllerElements.LeftY: outputIndex = 12; break;
			case GameControllerElements.Up: outputIndex = 13; break;
			case GameControllerElements.Down: outputIndex = 14; break;
			case GameControllerElements.Left: outputIndex = 15; break;
			case GameControllerElements.Right: outputIndex = 16; break;
			case GameControllerElements.X: outputIndex = 17; break;
			case GameControllerElements.A: outputIndex = 18; break;
			case GameControllerElements.B: outputIndex = 19; break;
			case GameControllerElements.Y: outputIndex = 20; break;
			case GameControllerElements.AccX: outputIndex = 21; break;
			case GameControllerElements.AccY: outputIndex = 22; break;
			case GameControllerElements.AccZ: outputIndex = 23; break;
			case GameControllerElements.GyroX: outputIndex = 24; break;
			case GameControllerElements.GyroY: outputIndex = 25; break;
			case GameControllerElements.GyroZ: outputIndex = 26; break;
			case GameControllerElements.Touch: outputIndex = 27; break;
			case GameControllerElements.TouchX: outputIndex = 28; break;
			case GameControllerElements.TouchY: outputIndex = 29; break;
			default:
				break;
			}
			return outputIndex;
		}

		/// <summary>
		/// These slots are exempt from the worker's hold gates.
		/// </summary>
		private bool IsAnalogElementOutputIndex( int index ) {
			if ( ( index == 9 ) || ( index == 10 ) || ( index == 11 ) || ( index == 12 ) || ( index == 4 ) || ( index == 7 ) ) {//4:Right Trigger;7:Left Trigger;9:Right X;10:Right Y;11:Left X;12:Left Y
				return true;
			}
			return false;
		}

		/// <summary>
		/// Settings can be changed during a recording without losing captured data, because only
		/// the first start creates a new list. analogElements selects which recorded elements keep
		/// their values instead of being reduced to 0 or 100.
		/// </summary>
		public void StartControllerInputRecording( GameControllerElements recordElements, GameControllerElements analogElements, byte analogThreshold ) {
			lock ( this.m_recordingLock ) {
				this.m_recordElements = recordElements;
				this.m_analogElements = analogElements;
				this.m_analogThreshold = analogThreshold;
				if ( !this.m_recording ) {
					this.m_recording = true;
					this.m_inputRecordDataList = new List<ControllerInputRecordData>();
				}
			}
		}

		/// <summary>
		/// Returns the captured changes and ends recording; when not recording, it returns an empty
		/// array rather than null.
		/// </summary>
		public ControllerInputRecordData[] StopControllerInputRecording() {
			ControllerInputRecordData[] recordDataArray = null;

			lock ( this.m_recordingLock ) {
				if ( this.m_recording ) {
					recordDataArray = this.m_inputRecordDataList.ToArray();
					this.m_recording = false;
					this.m_inputRecordDataList = null;
				}
				else {
					recordDataArray = new ControllerInputRecordData[ 0 ];
				}
			}
			return recordDataArray;
		}
	}
}
