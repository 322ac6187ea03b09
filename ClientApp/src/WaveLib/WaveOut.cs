/*
 * Streams sound through winmm's waveOut functions, with WaveNative declaring the entry points and
 * the header layout. WaveOutPlayer opens the device with a function callback and gives each of
 * bufferCount headers its own prepared unmanaged buffer. A background thread then walks the
 * headers in a ring, waiting while the device still holds one, having the fill handler write into
 * it and queuing it again. Dispose must stop that thread before the device is reset, the headers
 * unprepared, the buffers freed and the device closed.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace WaveLib
{
	internal static class WaveNative
	{
		public const int WAVE_MAPPER = -1;
		public const int CALLBACK_FUNCTION = 0x30000;
		/// <summary>
		/// The device sets this flag on a header while it waits in its queue and clears it when
		/// done with it. After preparing, the flag is clear, so run queues every buffer at once on
		/// its first pass.
		/// </summary>
		public const int WHDR_INQUEUE = 16;

		[StructLayout(LayoutKind.Sequential)]
		public struct WaveHdr
		{
			public IntPtr lpData;
			public int dwBufferLength;
			public int dwBytesRecorded;
			public IntPtr dwUser;
			public int dwFlags;
			public int dwLoops;
			public IntPtr lpNext;
			public IntPtr reserved;
		}

		public delegate void WaveDelegate(IntPtr device, int msg, IntPtr instance, IntPtr param1, IntPtr param2);

		private const string mmdll = "winmm.dll";

		[DllImport(mmdll)]
		public static extern int waveOutGetNumDevs();
		[DllImport(mmdll)]
		public static extern int waveOutOpen(out IntPtr device, int deviceId, ref WaveFormat format, WaveDelegate callback, IntPtr instance, int flags);
		[DllImport(mmdll)]
		public static extern int waveOutPrepareHeader(IntPtr device, ref WaveHdr header, int size);
		[DllImport(mmdll)]
		public static extern int waveOutUnprepareHeader(IntPtr device, ref WaveHdr header, int size);
		[DllImport(mmdll)]
		public static extern int waveOutWrite(IntPtr device, ref WaveHdr header, int size);
		[DllImport(mmdll)]
		public static extern int waveOutReset(IntPtr device);
		[DllImport(mmdll)]
		public static extern int waveOutClose(IntPtr device);
	}

	/// <summary>
	/// Plays through winmm's waveOut: a few buffers, each filled by the BufferFillEventHandler and
	/// refilled on the player's thread as the device hands it back.
	/// </summary>
	public class WaveOutPlayer : IDisposable
	{
		private static readonly int headerSize = Marshal.SizeOf(typeof(WaveNative.WaveHdr));
		private IntPtr device;
		// Pinned: the device keeps the headers' addresses until they are handed back.
		private WaveNative.WaveHdr[] headers;
		private GCHandle pin;
		private BufferFillEventHandler fillProc;
		/// <summary>
		/// Held in a field so the delegate is not collected while winmm can still call it.
		/// </summary>
		private WaveNative.WaveDelegate callback;
		private AutoResetEvent bufferDone = new AutoResetEvent(false);
		private volatile bool playing = true;
		private Thread thread;

		public WaveOutPlayer(int deviceId, WaveFormat format, int bufferSize, int bufferCount, BufferFillEventHandler fillProc)
		{
			this.fillProc = fillProc;
			// Any device message, whether open, done or close, wakes the player thread. run checks
			// the header's flag itself, so a spare signal, or one signal covering two finished
			// buffers, does no harm.
			callback = delegate { bufferDone.Set(); };
			if (WaveNative.waveOutOpen(out device, deviceId, ref format, callback, IntPtr.Zero, WaveNative.CALLBACK_FUNCTION) != 0)
				throw new InvalidOperationException("waveOutOpen failed");
			headers = new WaveNative.WaveHdr[bufferCount];
			pin = GCHandle.Alloc(headers, GCHandleType.Pinned);
			for (int i = 0; i < bufferCount; i++)
			{
				headers[i].lpData = Marshal.AllocHGlobal(bufferSize);
				headers[i].dwBufferLength = bufferSize;
				WaveNative.waveOutPrepareHeader(device, ref headers[i], headerSize);
			}
			thread = new Thread(run) { IsBackground = true };
			thread.Start();
		}

		private void run()
		{
			for (int i = 0; ; i = (i + 1) % headers.Length)
			{
				// The flag is read volatilely because the device clears it from another thread.
				// With three buffers the thread waits for 0, then 1, then 2, then 0 again, so
				// buffers play in the order they were filled.
				while (playing && (Volatile.Read(ref headers[i].dwFlags) & WaveNative.WHDR_INQUEUE) != 0)
					bufferDone.WaitOne();
				if (!playing)
					return;
				fillProc(headers[i].lpData, headers[i].dwBufferLength);
				WaveNative.waveOutWrite(device, ref headers[i], headerSize);
			}
		}

		public void Dispose()
		{
			// The thread is stopped and joined first so it cannot write a header after the reset.
			// The reset hands every queued buffer back so each can be unprepared and freed, and
			// the pin is released only after the last call that uses the headers.
			playing = false;
			bufferDone.Set();
			thread.Join();
			WaveNative.waveOutReset(device);
			for (int i = 0; i < headers.Length; i++)
			{
				WaveNative.waveOutUnprepareHeader(device, ref headers[i], headerSize);
				Marshal.FreeHGlobal(headers[i].lpData);
			}
			pin.Free();
			WaveNative.waveOutClose(device);
		}
	}
}
