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
	#endregion

	#endregion
}
