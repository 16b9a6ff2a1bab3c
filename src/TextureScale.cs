using UnityEngine;
using System.Threading;
using System;

// Only works on ARGB32, RGB24 and Alpha8 textures that are marked readable

public class TextureScale
{
	/// <summary>
	/// Half-open range of destination rows [start, end) that one worker fills.
	/// </summary>
	public class ThreadData
	{
		public int start;
		public int end;
		public ThreadData( int s, int e ) {
			start = s;
			end = e;
		}
	}

	public class AsynchThreadData
	{
		public Action<TextureScale> callback;
		public TextureScale scaler;

		public AsynchThreadData(Action<TextureScale> c, TextureScale s)
		{
			callback = c;
			scaler = s;
		}
	}
    
	private Color[] texColors;
	private Color[] newColors;
	private int w;
	private int h;
	private float ratioX;
	private float ratioY;
	private int w2;
	private int finishCount;
	private Mutex mutex;

	private int newWidth;
	private int newHeight;

	private Texture2D texture;
	private int processorCount;

	private TextureScale()
	{
	}
	/// <summary>
	/// Copies all source pixels once with GetPixels, so the texture must be readable. The same
	/// texture object is later resized and overwritten by PushPixelsToTexture.
	/// </summary>
	public TextureScale(Texture2D texture, int newWidth, int newHeight)
	{
		this.texture = texture;
		this.newHeight = newHeight;
		this.newWidth = newWidth;
		
		w = texture.width;
		h = texture.height;
		texColors = texture.GetPixels();
		processorCount = SystemInfo.processorCount;
	}

	// This helper function acts as glue to ThreadedScale and mutlitheading
	public static void BilinearAsynch( Texture2D t, int newWidth, int newHeight, Action<TextureScale> callback )
	{
		// The callback runs on the new worker thread, not the main thread. Miiverse hands the
		// scaler to Update before touching the texture.
		TextureScale scaler = new TextureScale(t, newWidth, newHeight);
		
		AsynchThreadData threadData = new AsynchThreadData(callback, scaler);

		ParameterizedThreadStart threadStart = new ParameterizedThreadStart(BilinearScaleAsynch);
		Thread thread = new Thread(threadStart);
		thread.Start(threadData); // Pass data and start
	}

	// This function parses the parameters out of the obj and calls scale then the callback
	public static void BilinearScaleAsynch(System.Object obj)
	{
		Debug.Log ("Blinerar scale ascynch");
		AsynchThreadData threadData = (AsynchThreadData)obj;
		threadData.scaler.ThreadedScale(true);
		Debug.Log ("Callback");
		threadData.callback(threadData.scaler);
	}


	// Resize the texture to an existing texture object. It's VITAL that the width and height of the texture matches the
	// width and height supplied to this object on instantiate.
	public Texture2D PushPixelsToTexture()
	{
		// Resize must come before SetPixels, because newColors holds newWidth*newHeight entries.
		texture.Resize( newWidth, newHeight);
		texture.SetPixels (newColors);
		texture.Apply();
		return texture;
	}

	// Simplest and fastest scaling function
	public static void Point (Texture2D tex, int newWidth, int newHeight)
	{		
		TextureScale t = new TextureScale(tex, newWidth, newHeight);
		t.ThreadedScale(false);
		t.PushPixelsToTexture();
	}

	// Similar to the Texture.Scale function
	public static void Bilinear (Texture2D tex, int newWidth, int newHeight)
	{		
		TextureScale t = new TextureScale(tex, newWidth, newHeight);
		t.ThreadedScale(true);
		t.PushPixelsToTexture();
	}


	private void ThreadedScale(bool useBilinear)
	{
		newColors = new Color[newWidth*newHeight];       

		// These calculations must be computed like this to preserve accuracy...
		if (useBilinear)
		{
			// Maps the last destination column just short of w-1, so xFloor+1 stays inside the
			// row. For 1600 to 800 the ratio is 1599/800 = 1.99875, and x=799 reads columns 1597
			// and 1598.
			ratioX = 1.0f / ((float)newWidth / (w-1));
			ratioY = 1.0f / ((float)newHeight / (h-1));
		}
		else
		{
			// Point sampling steps by whole source widths. For 1600 to 800 the ratio is 2.0, so
			// every second pixel is taken.
			ratioX = ((float)w)/newWidth;
			ratioY = ((float)h)/newHeight;
		}

		w2 = newWidth;		
		// Capping at newHeight gives every slice at least one row. The floored slice leaves the
		// remainder to the caller's slice: 450 rows on 4 cores gives slice 112, workers cover
		// 0-336 and the caller covers 336-450.
		var cores = Mathf.Min(processorCount, newHeight);
		var slice = newHeight/cores;

		// Reset before any worker starts. Each slice, including the caller's own, adds one, so the
		// wait below ends at exactly cores.
		finishCount = 0;
		if (mutex == null) {
			mutex = new Mutex(false);
		}
		if (cores > 1)
		{			
			int i = 0;
			ThreadData threadData;
			for (i = 0; i < cores-1; i++)
			{
				threadData = new ThreadData(slice * i, slice * (i+1));
				ParameterizedThreadStart ts = useBilinear ? new ParameterizedThreadStart(BilinearScale) : new ParameterizedThreadStart(PointScale);
				Thread thread = new Thread(ts);
				thread.Start(threadData);
			}
			threadData = new ThreadData(slice * i, newHeight);
			if (useBilinear)
			{
				BilinearScale(threadData);
			}
			else
			{
				PointScale(threadData);
			}
			
			// Traditional wait for finishing thread loop
			while (finishCount < cores) {
				Thread.Sleep(1);
			}
		}
		else
		{
			// One slice runs inline. finishCount is still incremented but nothing waits on it.
			ThreadData tData = new ThreadData(0, newHeight );
			if (useBilinear)
			{
				BilinearScale(tData);
			}
			else
			{
				PointScale(tData);
			}
		}
	}



	// Bilinear resize that runs on its own thread. Obj should be of type ThreadData
	private void BilinearScale (System.Object obj)
	{
		// Parse the thread info
		ThreadData threadData = (ThreadData) obj;
		for (var y = threadData.start; y < threadData.end; y++)
		{
			// Blends source rows yFloor and yFloor+1. The ratio above keeps yFloor+1 at most h-1.
			int yFloor = (int)Mathf.Floor(y * ratioY);
			var y1 = yFloor * w;
			var y2 = (yFloor+1) * w;
			var yw = y * w2;

			for (var x = 0; x < w2; x++) {
				int xFloor = (int)Mathf.Floor(x * ratioX);
				var xLerp = x * ratioX-xFloor;
				newColors[yw + x] = ColorLerpUnclamped(ColorLerpUnclamped(texColors[y1 + xFloor], texColors[y1 + xFloor+1], xLerp),
				                                       ColorLerpUnclamped(texColors[y2 + xFloor], texColors[y2 + xFloor+1], xLerp),
				                                       y*ratioY-yFloor);
			}
		}

		mutex.WaitOne();
		finishCount++;
		mutex.ReleaseMutex();
	}

	private void PointScale(System.Object obj)
	{
		// Parse the thread info
		ThreadData threadData = (ThreadData) obj;
		
		for (var y = threadData.start; y < threadData.end; y++)
		{
			// Truncation picks the source pixel at or before the scaled position. thisY is the
			// start offset of that source row.
			var thisY = (int)(ratioY * y) * w;
			var yw = y * w2;			
			for (var x = 0; x < w2; x++) {
				newColors[yw + x] = texColors[(int)(thisY + ratioX*x)];
			}
		}
		
		mutex.WaitOne();
		finishCount++;
		mutex.ReleaseMutex();
	}


	/// <summary>
	/// The weights passed here lie in [0,1), so each channel stays between c1 and c2.
	/// </summary>
	private static Color ColorLerpUnclamped (Color c1, Color c2, float value)
	{
		return new Color (c1.r + (c2.r - c1.r)*value, 
		                  c1.g + (c2.g - c1.g)*value, 
		                  c1.b + (c2.b - c1.b)*value, 
		                  c1.a + (c2.a - c1.a)*value);
	}
}
