/*
 * Loads a native controller adapter library at run time and exposes its exports as managed
 * delegates. Initialize must run first: it loads the library from beside this assembly, binds five
 * exports and calls the library's load routine, and any failure unwinds through Uninitialize and
 * then throws. Read and Write then forward to the bound exports. Uninitialize, Dispose and the
 * finalizer share one teardown, which unloads before freeing and leaves the object ready for
 * another Initialize.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Bririvia.Game
{
	internal class TitanOneDevice : IDisposable
	{
		/// <summary>
		/// Byte-backed so it fits the one-byte Console field of GCAPI_REPORT; values run from 0 for
		/// Disconnected up to 5 for SWITCH.
		/// </summary>
		public enum Consoles : Byte
		{
			Disconnected,
			PS3,
			XB360,
			PS4,
			XB1,
			SWITCH
		};

		/// <summary>
		/// Controller kinds step by 0x10 from 0x10 to 0x70, while the extension values 1 and 2 fall
		/// below 0x10, so they never equal a controller kind.
		/// </summary>
		public enum Controllers : Byte
		{
			DISCONNECTED = 0x00,
			PS3 = 0x10,
			XB360 = 0x20,
			WII = 0x30,
			PS4 = 0x40,
			XB1 = 0x50,
			HID = 0x60,
			SWITCH = 0x70,
			ExtensionNunchuk = (1),
			ExtensionClassic = (2)
		};

		[StructLayout(LayoutKind.Sequential, Pack = 0)]
		public struct ControllerInput
		{
			public sbyte Value;
			public sbyte PreviousValue;
			public uint PressTime;
		};

		/// <summary>
		/// Sequential layout makes field order and the fixed array lengths part of the contract
		/// with the native read, which fills this struct in place; reordering or resizing a field
		/// would shift every later field.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 0)]
		public struct GCAPI_REPORT
		{
			public Consoles Console;
			public Controllers Controller;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public Byte[] Led;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
			public Byte[] Rumble;

			public Byte BatteryLevel;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 30, ArraySubType = UnmanagedType.Struct)]
			public ControllerInput[] Inputs;
		};

		internal static int GCAPI_OUTPUT_TOTAL = 36;
		internal static int GCAPI_INPUT_TOTAL = 30;

		// LoadLibrary関数の宣言
		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern IntPtr LoadLibrary(string lpLibFileName);

		// FreeLibrary関数の宣言
		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool FreeLibrary(IntPtr hLibModule);

		// GetProcAddress関数の宣言
		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

		// gcdapi_Load関数のデリゲートの宣言
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate Byte GcdapiLoad();

		// gcdapi_Unload関数のデリゲートの宣言
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void GcdapiUnload();

		// gcapi_IsConnected関数のデリゲートの宣言
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int GcapiIsConnected();

		// gcapi_Write関数のデリゲートの宣言
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int GcapiWrite(sbyte[] output);

		// gcapi_Read関数のデリゲートの宣言
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int GcapiRead([In, Out]ref GCAPI_REPORT reportData);

		// 初期化済みか
		private bool m_isInitialized = false;

		// DLLのハンドル
		private IntPtr m_dllHandle = IntPtr.Zero;

		// TitanOne初期化関数のエントリポイント
		private GcdapiLoad m_loadFunc;

		// TitanOne解放関数のエントリポイント
		private GcdapiUnload m_unloadFunc;

		// TitanOne接続ステータス取得関数のエントリポイント
		private GcapiIsConnected m_isConnectedFunc;

		// TitanOne出力関数のエントリポイント
		private GcapiWrite m_writeFunc;

		// TitanOne入力取得関数のエントリポイント
		private GcapiRead m_readFunc;


		// リソースの解放
		~TitanOneDevice()
		{
			// Releases the library even when Dispose is never called.
			this.Dispose(false);
		}

		/// <summary>
		/// リソースの破棄
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);

			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// リソースの破棄
		/// </summary>
		/// <param name="disposing"></param>
		protected void Dispose(bool disposing)
		{
			this.Uninitialize();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize()
		{
			// The library is looked up beside this assembly rather than in the process working
			// directory, so it must be deployed alongside it.
			string currentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			string dllPath = Path.Combine(currentDirectory, "gcdapi.dll");

			// DLLの読み込み
			m_dllHandle = LoadLibrary(dllPath);
			if (m_dllHandle == IntPtr.Zero)
			{
				// 読み込みエラー
				throw (new Exception("LoadLibrary( gcdapi.dll ) failed.[" + Marshal.GetLastWin32Error() + "]"));
			}

			// 必要な関数のエントリポイントの取得
			IntPtr pointer = GetProcAddress(m_dllHandle, "gcdapi_Load");
			if (pointer == IntPtr.Zero)
			{
				// Frees the library handle; m_isInitialized is still false here, so the native
				// unload is not called for a library that never finished loading.
				Uninitialize();
				throw (new Exception("GetProcAddress( gcdapi_Load ) failed.[" + Marshal.GetLastWin32Error() + "]"));
			}
			m_loadFunc = (GcdapiLoad)Marshal.GetDelegateForFunctionPointer(pointer, typeof(GcdapiLoad));

			pointer = GetProcAddress(m_dllHandle, "gcdapi_Unload");
			if (pointer == IntPtr.Zero)
			{
				Uninitialize();
				throw (new Exception("GetProcAddress( gcdapi_Unload ) failed.[" + Marshal.GetLastWin32Error() + "]"));
			}
			m_unloadFunc = (GcdapiUnload)Marshal.GetDelegateForFunctionPointer(pointer, typeof(GcdapiUnload));

			pointer = GetProcAddress(m_dllHandle, "gcapi_IsConnected");
			if (pointer == IntPtr.Zero)
			{
				Uninitialize();
				throw (new Exception("GetProcAddress( gcapi_IsConnected ) failed.[" + Marshal.GetLastWin32Error() + "]"));
			}
			m_isConnectedFunc = (GcapiIsConnected)Marshal.GetDelegateForFunctionPointer(pointer, typeof(GcapiIsConnected));

			pointer = GetProcAddress(m_dllHandle, "gcapi_Write");
			if (pointer == IntPtr.Zero)
			{
				Uninitialize();
				throw (new Exception("GetProcAddress( gcapi_Write ) failed.[" + Marshal.GetLastWin32Error() + "]"));
			}
			m_writeFunc = (GcapiWrite)Marshal.GetDelegateForFunctionPointer(pointer, typeof(GcapiWrite));

			pointer = GetProcAddress(m_dllHandle, "gcapi_Read");
			if (pointer == IntPtr.Zero)
			{
				Uninitialize();
				throw (new Exception("GetProcAddress( gcapi_Read ) failed.[" + Marshal.GetLastWin32Error() + "]"));
			}
			m_readFunc = (GcapiRead)Marshal.GetDelegateForFunctionPointer(pointer, typeof(GcapiRead));

			// The library's own load routine runs only after all five exports resolve; a return of
			// 0 counts as failure.
			Byte result = m_loadFunc();
			if (result == 0)
			{
				Uninitialize();
				throw (new Exception("gcmapi_Load failed."));
			}

			// Set last so that Uninitialize calls the native unload only after load succeeded.
			m_isInitialized = true;
		}

		/// <summary>
		/// 解放処理(状態をリセットしつつ)
		/// </summary>
		public void Uninitialize()
		{
			if (m_isInitialized)
			{
				// Unload runs before FreeLibrary because the delegate points into the library's
				// code, which is gone once the handle is freed.
				m_unloadFunc();
				m_isInitialized = false;
			}

			if (m_dllHandle != IntPtr.Zero)
			{
				FreeLibrary(m_dllHandle);
				// Clearing the handle and the flag makes a second call a no-op, so Dispose after
				// an explicit Uninitialize frees nothing twice.
				m_dllHandle = IntPtr.Zero;
			}
		}

		/// <summary>
		/// 出力
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public int Write(sbyte[] data)
		{
			// Passes the array straight to the native write and returns its result unchanged.
			return m_writeFunc(data);
		}

		/// <summary>
		/// 入力情報の取得
		/// </summary>
		/// <returns></returns>
		public GCAPI_REPORT Read()
		{
			GCAPI_REPORT state = new GCAPI_REPORT();

			// The native read fills state through the ref; its int result is dropped, so callers
			// get only the report.
			m_readFunc(ref state);

			return (state);
		}
	};
}
