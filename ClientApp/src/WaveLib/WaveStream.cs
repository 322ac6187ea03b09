/*
 * Declares native-facing wave audio types: two buffer callbacks taking a pointer and byte count,
 * format tags, and a WaveFormat struct packed to match the native layout.
 */
using System.Runtime.InteropServices;

namespace WaveLib
{
	public delegate void BufferFillEventHandler(System.IntPtr data, int size);
	public delegate void BufferDoneEventHandler(System.IntPtr data, int size);

	#region Wave helper classes & structures
	
	#region Wave format (copied from mmsystem.h)
 
	public enum WaveFormats
	{
		Pcm = 1,
		Float = 3
	}

	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct WaveFormat
	{
		public short wFormatTag;
		public short nChannels;
		public int nSamplesPerSec;
		public int nAvgBytesPerSec;
		public short nBlockAlign;
		public short wBitsPerSample;
		public short cbSize;

		/// <summary>
		/// For 44100 Hz, 16 bits and 2 channels, nBlockAlign is 2*16/8 = 4 bytes per frame and
		/// nAvgBytesPerSec is 176400; cbSize 0 means no extra format bytes follow.
		/// </summary>
		public WaveFormat(int rate, int bits, int channels)
		{
			wFormatTag = (short)WaveFormats.Pcm;
			nChannels = (short)channels;
			nSamplesPerSec = rate;
			wBitsPerSample = (short)bits;
			nBlockAlign = (short)(channels * bits / 8);
			nAvgBytesPerSec = rate * nBlockAlign;
			cbSize = 0;
		}
	}
	#endregion

	#endregion
}
