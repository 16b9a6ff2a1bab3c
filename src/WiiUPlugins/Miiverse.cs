/*
 * Singleton MonoBehaviour that fetches Miiverse posts on a background thread, captures screenshots
 * and opens posting. Search requests go into _pendingSearches; the Run thread takes them from the
 * front, downloads them (or generates random posts off the Wii U) while holding
 * _miiverseBridgeLock, and adds results to _completedSearches, which Update drains on the main
 * thread to raise OnSearchCompleted. Posting holds the bridge lock while the system post app is
 * open and releases it on resume in OnApplicationPause, so downloads wait. Screenshots are read at
 * end of frame and may be scaled on a worker thread before the callback.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Text;


namespace WiiUPlugins
{
	public class Miiverse : MonoBehaviour
	{	
        /// <summary>
        /// Searches waiting for Run, taken from index 0; the list is also the monitor Run waits on
        /// and the fetch methods pulse.
        /// </summary>
        List<SearchParameters> _pendingSearches = new List<SearchParameters>();
		MiiversePostCache _postCache = null;
		/// <summary>
		/// True while a capture is running, so further CaptureScreenshot calls only replace the
		/// callback.
		/// </summary>
		bool _isCapturingScreenshot = false;
        /// <summary>
        /// Volatile because Run reads them on its own thread: _isPosting makes Run sleep, and
        /// _isAppExiting ends its loop.
        /// </summary>
        volatile bool _isPosting = false;
        volatile bool _isAppExiting = false;

        /// <summary>
        /// Set on the scaling worker thread in OnFilterFinished and picked up in Update, which
        /// moves the texture upload back to the main thread.
        /// </summary>
        TextureScale _scaler;
		
		/// <summary>
		/// Shared counter that gives generated and copied posts distinct IDs.
		/// </summary>
		int _fakePostID = 0;
        System.Random _random = new System.Random();
        public event Action<Miiverse, SearchParameters, List<MiiversePost>> OnSearchCompleted;
        /// <summary>
        /// Results handed from Run to the main thread, guarded by locking the list itself.
        /// </summary>
        List<CompletedSearch> _completedSearches = new List<CompletedSearch>();

		Action<Texture2D> _onScreenshotCaptured;
		Texture2D _gamepadImageTexture;
        /// <summary>
        /// Serializes bridge use: downloads in Run, stamp adds, and the whole time the post app is
        /// open.
        /// </summary>
        object _miiverseBridgeLock = new object();

        #region InitializeStuff

        static Miiverse s_instance = null;
        /// <summary>
        /// Only the first call does anything; later calls return early whatever useCache is.
        /// </summary>
        public static void Init(bool useCache = true)
        {
            if (s_instance == null)
            {
                s_instance = new GameObject("__Miiverse__").AddComponent<Miiverse>();                
                // Created as a foreground thread; its loop ends only once _isAppExiting is set.
                Thread pollingThread = new Thread(s_instance.Run);
                pollingThread.Start();

                if (useCache)
                {
                    s_instance._postCache = new MiiversePostCache();
                }
            }
        }
        public static Miiverse Instance()
        {
            return s_instance;
        }

        #endregion InitializeStuff
		
		public MiiversePostCache GetPostCache()
		{
			return _postCache;
		}
		
        void OnApplicationQuit()
        {
            _isAppExiting = true;
            // Wakes Run if it is waiting on an empty queue, so its loop ends.
            lock (_pendingSearches)
            {
                Monitor.Pulse(_pendingSearches);
            }
        }		
		public SearchParameters GetSearchParameters ()
		{
			// Takes a pooled instance, which goes back to the pool in Update after its result is
			// delivered, or in CancelFetch.
			return ObjectPool<SearchParameters>.Instance().CheckOut( string.Empty );
		}	
		
		/// <summary>
		/// Only searches still queued can be cancelled, and the first one with a matching ID is
		/// removed; a search Run has already taken finishes and is still delivered.
		/// </summary>
		public void CancelFetch(int ID)
		{
			lock(_pendingSearches)
			{
				for(int i = 0; i < _pendingSearches.Count; i++)
				{
					if(ID == _pendingSearches[i].ID)
					{
						SearchParameters cancelledSearch = _pendingSearches[i];
						_pendingSearches.RemoveAt(i);
						ObjectPool<SearchParameters>.Instance().CheckIn( cancelledSearch );
						break;	
					}	
				}
			}
		}
		
				
		/// <summary>
		/// Appends to the back of the queue and wakes Run if it is waiting; the returned ID is the
		/// handle for CancelFetch.
		/// </summary>
		public int AsynchFetch( SearchParameters p )
		{
			Debug.Log("Asych fetch: " + p );
			lock( _pendingSearches )
			{
				_pendingSearches.Add( p );
                Monitor.Pulse(_pendingSearches);
			}
			return p.ID;
		}
		
		/// <summary>
		/// Like AsynchFetch, but inserts at the front so Run takes this search next.
		/// </summary>
		public int AsynchFetchImportant( SearchParameters p )
		{
			Debug.Log("Asych fetch important: " + p );
			lock( _pendingSearches )
			{
				_pendingSearches.Insert(0, p );
                Monitor.Pulse(_pendingSearches);
			}
			return p.ID;
		}
		

		
		private void FireCompletedSearch( CompletedSearch p )
		{
			if( OnSearchCompleted != null )
            {
				OnSearchCompleted( this, p.parameters, p.posts );
            }
		}

        private void OnApplicationPause(bool paused)
        {
            // paused is false on resume. The lock taken in MakePost is held while the post app is open
            // and is released here. Exit throws if this thread does not own it, and that case is
            // caught.
            if (!paused)
            {
                // returning control after app (because we are only backgrounded while the app takes control)
                if (_isPosting)
                {
                    _isPosting = false;
                    try
                    {
                        Monitor.Exit(_miiverseBridgeLock);
                    }
                    catch (SynchronizationLockException e)
                    {
                        Debug.LogWarning("On app pausing trying to release bridge lock it didn't own " + e);
                    }
                    Debug.Log("Returning control to app after post, checking for error");
                    uint errorCode = MiiverseBridge.GetPostAppErrorCode();
                    if (errorCode != 0)
                    {
                        Utils.ViewError(errorCode);
                    }
                }
            }
        }

		/// <summary>
		/// Runs once per frame on the main thread and delivers at most one result, the most
		/// recently added, so when several searches finish between frames they come out in reverse
		/// order.
		/// </summary>
		void Update ()
		{
			Utils.ViewErrorDeferred();
			lock(_completedSearches)
			{
				if(_completedSearches.Count > 0 )
				{
					CompletedSearch c = _completedSearches[_completedSearches.Count-1];
					SearchParameters param = c.parameters;
					_completedSearches.RemoveAt( _completedSearches.Count-1 );		
					FireCompletedSearch(c);
					// The parameters go back to the pool right after the handlers run, so handlers
					// must not keep the SearchParameters object.
					ObjectPool<SearchParameters>.Instance().CheckIn( param );
				}
			}

            //Run Scaling Coroutine
            if(_scaler != null)
            {
                // The coroutine uploads the scaled pixels on the main thread; the worker thread
                // that produced them only sets _scaler.
                StartCoroutine(DispatchImage(_scaler));
                _scaler = null;
            }
		}
		
		public void PrintStats()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("\n-----Miiverse stats------");
			// Printed in bytes, then whole kilobytes and megabytes by integer division; 3145728
			// prints as 3145728b / 3072k 3m.
			long currentMem = MiiverseBridge.GetMemoryUse();
			sb.AppendLine( "\t C++ Memory Use: " + 
			              currentMem + "b / " + 
			              currentMem / 1024 + "k " +
			              currentMem / 1048576 +"m");
			if( _postCache != null )
			{
				_postCache.PrintStats (sb);
			}
			Debug.Log( sb );
		}

		IEnumerator CaptureImage (bool filterImage)
		{						
			// Waits until rendering of the frame is finished so ReadPixels reads the completed
			// image.
			yield return new WaitForEndOfFrame();	
            if(filterImage)
            {
                int w = Screen.width;
                int h = Screen.height;

                // The texture is reused across captures and only resized when the screen size has
                // changed.
                if (_gamepadImageTexture == null)
                {
                    _gamepadImageTexture = new Texture2D(w, h, TextureFormat.ARGB32, false);
                }
                else if (_gamepadImageTexture.width != w || _gamepadImageTexture.height != h)
                {
                    _gamepadImageTexture.Resize(w, h);
                }           

                // Reads the whole screen; a worker thread then scales the pixels to 800x450 and
                // reports back through OnFilterFinished on that thread.
                _gamepadImageTexture.ReadPixels(new Rect(0, 0, w, h), 0, 0);
                _gamepadImageTexture.Apply();
                
                //FILTER
                TextureScale.BilinearAsynch(_gamepadImageTexture, 800, 450, OnFilterFinished);

            }
            else
            {

                if ( _gamepadImageTexture == null )
                {
                    _gamepadImageTexture = new Texture2D(800, 450, TextureFormat.ARGB32, false);
                }  

                //Reads the "top left" 800x450 pixels
                _gamepadImageTexture.ReadPixels(new Rect(27, 15, 800, 450), 0, 0);
                _gamepadImageTexture.Apply();
                // Unfiltered captures call back in this same frame, passing the reused texture
                // field itself.
                DispatchImage(_gamepadImageTexture);     
            }
		}

        /// <summary>
        /// Runs on the TextureScale worker thread, so it only stores the scaler; the Unity texture
        /// calls wait for Update.
        /// </summary>
        private void OnFilterFinished(TextureScale scaler)
        {
            Debug.Log("On filter finished");
            _scaler = scaler;
        }

        private IEnumerator DispatchImage(TextureScale scaler)
        {
            // Yields one frame before uploading the pixels.
            yield return null;
            Debug.Log("Dispatch image!");
            // Resizes the captured texture to 800x450 and writes the scaled pixels into it, so the
            // callback receives the same reused texture.
            Texture2D texture = scaler.PushPixelsToTexture();
            DispatchImage(texture);
        }
		
		/// <summary>
		/// Clears the busy flag after the callback, so the next CaptureScreenshot starts a new
		/// capture.
		/// </summary>
		private void DispatchImage(Texture2D t)
		{
			if( _onScreenshotCaptured != null )
				_onScreenshotCaptured(t);
		
			_isCapturingScreenshot = false;
		}
			
		/// <summary>
		/// If a capture is already running, the new callback replaces the old one and only the
		/// latest callback receives the image.
		/// </summary>
		public void CaptureScreenshot(Action<Texture2D> callback, bool filterImage)
		{
			_onScreenshotCaptured = callback;
			
			if( !_isCapturingScreenshot )
			{
				_isCapturingScreenshot = true;
				StartCoroutine(CaptureImage(filterImage));
			}
		}
		
		/// <summary>
		/// Cancel is called before blocking on the lock that a running download holds. If the post
		/// app opens, the lock stays held until OnApplicationPause sees the resume; if it does not
		/// open, the lock is released at once.
		/// </summary>
		public void MakePost( PostParameters p )
		{
            if (Platform.GetPlatform() == Platform.PlatformTypes.WIIU)
            {
                MiiverseBridge.Cancel();
                Debug.Log("Waiting for miiverse bridge lock to post");
                Monitor.Enter(_miiverseBridgeLock);
                _isPosting = MiiverseBridge.OpenPostApplication(p);
                if (!_isPosting)
                {
                    Monitor.Exit(_miiverseBridgeLock);
                }
            }
		}
		
		/// <summary>
		/// Same lock handling as MakePost, but opens the post app to comment on the given post.
		/// </summary>
		public void ReplyToPost( MiiversePost p )
		{
            if (Platform.GetPlatform() == Platform.PlatformTypes.WIIU)
            {
                MiiverseBridge.Cancel();
                Debug.Log("Waiting for miiverse bridge lock to post");
                Monitor.Enter(_miiverseBridgeLock);
                _isPosting = MiiverseBridge.OpenPostApplicationForComment(p.postID);
                if (!_isPosting)
                {
                    Monitor.Exit(_miiverseBridgeLock);
                }
            }
		}
						
		public void OpenMiiverseToPost( MiiversePost p )
		{
            if (Platform.GetPlatform() == Platform.PlatformTypes.WIIU)
            {
                MiiverseBridge.OpenMiiverseToPost(p.postID);
            }
		}
		
		public void OpenMiiverseToTopic( string topic )
		{
            if (Platform.GetPlatform() == Platform.PlatformTypes.WIIU)
            {
                MiiverseBridge.OpenMiiverseToTopic(topic);
            }
		}
		
		public void AddStamp( string stampName )
		{			
			TextAsset asset = Resources.Load( "stamps/" + stampName ) as TextAsset;
			// Accepts 40018 or 160018 bytes; any other size only logs a warning and the stamp is
			// still sent, while a missing asset returns after the warning.
			if( asset == null  || (asset.bytes.Length != 40018 && asset.bytes.Length != 160018 )) // small or large stamp
			{
				Debug.LogWarning( "Stamp :" + stampName + " was a bad byte count " );				
				if( asset == null )
					return;
			}
			
		
			//make sure we aren't posting
			//note that it might not really be posting, just about to post
			Monitor.Enter(_miiverseBridgeLock);
			// The lock taken above blocks this call while a download runs or the post app is open,
			// and finally releases it even if AddStamp throws.
			try
			{
				MiiverseBridge.AddStamp( asset.bytes );
			} finally
			{
                Monitor.Exit(_miiverseBridgeLock);
			}
		}
		
		//meant to be called within lock
		private void ExpandMiiversePostListToMaxLength(List<MiiversePost> list, int numPosts)
		{
			// Repeats the existing posts round-robin until the list holds numPosts entries; with 3
			// posts and numPosts 7, the four copies come from indexes 0, 1, 2, 0. An empty or null
			// list is left alone, which also avoids a modulo by zero, and numPosts at or below the
			// count adds nothing.
			if( list == null || list.Count == 0 )
				return;
			
			//Must stay inside of lock
			var curCount = list.Count;
			var numFakePosts = numPosts - curCount;
			Debug.Log( "Creating : " + numFakePosts + " fake posts" );
			for(int i = 0; i < numFakePosts; i++)
			{
				int index = i % curCount;
				MiiversePost fakePost = new MiiversePost();
				MiiversePost orig = list[index];
				
				if( orig.appDataBytes != null )
				{
					fakePost.appDataBytes = new byte[orig.appDataBytes.Length];
					orig.appDataBytes.CopyTo( fakePost.appDataBytes, 0 );
				}
				fakePost.bodyText = orig.bodyText;
				fakePost.commentCount = orig.commentCount;
				fakePost.feeling = orig.feeling;
				fakePost.miiNickname = orig.miiNickname + '_' + i;
				fakePost.osTime = orig.osTime;
				// The shared counter suffix keeps each copy's ID distinct from the original and
				// from other copies.
				fakePost.postID = orig.postID + "_" + _fakePostID++;
				fakePost.isSpoiler = orig.isSpoiler;
				if( orig.postImageBytes != null )
				{
					fakePost.postImageBytes = new byte[orig.postImageBytes.Length];
					orig.postImageBytes.CopyTo( fakePost.postImageBytes, 0 );
				}
				// The byte arrays above are copied, but the native post pointer is shared with the
				// original.
				fakePost.postPtr = orig.postPtr;
				fakePost.topic = orig.topic;
				fakePost.yeahCount = orig.yeahCount;
					
				list.Add (fakePost);					
			}			
		}
		
		
		/// <summary>
		/// Fake posts for platforms other than the Wii U: yeah and comment counts from 0 to 199,
		/// one of four nicknames, and either a long text body or a random image.
		/// </summary>
		private List<MiiversePost> GenerateRandomPosts(int count)
		{
			List<MiiversePost> posts = new List<MiiversePost>();
			
			for( int i = 0; i < count; i++ )
			{
				MiiversePost p = new MiiversePost();
				p.yeahCount = (uint)_random.Next (0, 200);
				p.commentCount = (uint)_random.Next (0, 200);
                int nameChoice = _random.Next(0, 4);
				p.miiNickname = "PC MII";
                if (nameChoice == 1) 
                {
                    p.miiNickname = "This is a long name";
                }
                else if (nameChoice == 2)
                {
                    p.miiNickname = "TestUser";
                }
                else if (nameChoice == 3)
                {
                    p.miiNickname = "漢字仮名交じり文";
                }
				p.postID = "" + _fakePostID++;

                int textOrImageChance = _random.Next(0, 2);
                if(textOrImageChance == 1)
                {
                    p.bodyText += " Four score and seven years ago our fathers brought forth on this continent, a new nation, conceived in Liberty, and dedicated to the propositionthat all men are created equal.Now we are engaged in a great civil war, testing whether that nation, or any nation so conceived and so dedicated, can long endure.";
                }
                else
                {
                    p.postImageBytes = CreateDummyMainTextureImageBytes();
                }

				posts.Add (p);				
			}				
						
			return posts;
		}

		/// <summary>
		/// The first 18 bytes stay zero; the loop fills 320*120 = 38400 groups of four bytes after
		/// them, 153618 bytes in all. Each byte is 255 times a value in [0,1), truncated, so it
		/// ranges from 0 to 254.
		/// </summary>
		private byte[] CreateDummyMainTextureImageBytes()
		{
			byte[] bytes = new byte[320 * 120 * 4 + 18];
			
			for(int i = 0; i < (bytes.Length-18) / 4; i++)
			{
				bytes[18+i*4+0] = (byte)( ((double)0xff) * Utils.GetRandom().NextDouble() );
				bytes[18+i*4+1] = (byte)( ((double)0xff) * Utils.GetRandom().NextDouble() );
				bytes[18+i*4+2] = (byte)( ((double)0xff) * Utils.GetRandom().NextDouble() );
				bytes[18+i*4+3] = (byte)( ((double)0xff) * Utils.GetRandom().NextDouble() );
			}
			
			return bytes;
		}

        /// <summary>
        /// Body of the polling thread. Each pass takes at most one search from the front of the
        /// queue, runs it under the bridge lock, queues the result or requeues a cancelled search,
        /// then waits on the queue monitor when nothing is left.
        /// </summary>
        void Run()
        {
            int id = Thread.CurrentThread.ManagedThreadId;
            Utils.SetMiiverseThreadID(id);
            SearchParameters searchParams = null;
            while (!_isAppExiting)
            {
				lock(_pendingSearches)
				{
	                // Reset on each pass so a search handled in an earlier pass is not run again.
	                searchParams = null;
	                if(_pendingSearches.Count > 0)
	                {
	                    searchParams = _pendingSearches[0];
	                    _pendingSearches.RemoveAt(0);
	                }
				}
				if (searchParams != null)
				{
                    List<MiiversePost> posts = null;
                    bool cancelled = false;
                    Debug.Log("Waiting for bridge lock to dl:" + searchParams);					
					Monitor.Enter(_miiverseBridgeLock);		  
					try
					{
                        
                        if (Platform.GetPlatform() == Platform.PlatformTypes.WIIU)
                        {
                            // Only this path can report a cancel through the out flag; other
                            // platforms generate posts locally.
                            posts = MiiverseBridge.DownloadPosts(searchParams.searchKey, searchParams.postsToDownload, searchParams.includeSpoilers, _postCache, out cancelled);
                        }
                        else
                        {
                            posts = GenerateRandomPosts(searchParams.postsToDownload);
                        }
						// A null result is not cached, but it is still delivered as a completed
						// search.
						if( _postCache != null && posts != null )
                        {
							_postCache.AddToCache( searchParams.searchKey, posts );
                        }
                        Debug.Log("Releasing dl bridge lock");
					} finally
					{
                        Monitor.Exit(_miiverseBridgeLock);
					}					
				    // A cancelled search goes back to the front of the queue, ahead of anything
				    // added meanwhile, and is retried on a later pass.
				    if (cancelled)
				    {
                        Debug.Log("Search was cancelled, will resume later");
				        lock (_pendingSearches)
				        {
				            _pendingSearches.Insert(0, searchParams);
				        }
				    }
					else
					{
					    lock(_completedSearches)
					    {
							_completedSearches.Add( new CompletedSearch( searchParams, posts) );	
						}
					}
				}

		        // Polls every 100 ms while the post app is open, so no new download starts until
		        // OnApplicationPause clears the flag.
		        while (_isPosting)
		        {
					//while posting, just don't do anything, so that we don't lock the miibridge
					Thread.Sleep(100);
		        }

                lock (_pendingSearches)
                {
                    // The count and the exit flag are checked under the same lock that AsynchFetch
                    // and OnApplicationQuit pulse, so a search added or a quit just before the wait
                    // is not missed.
                    if (_pendingSearches.Count == 0 && !_isAppExiting)
                    {
                        Monitor.Wait(_pendingSearches);
                    }
                }
            }
        }		
    }
	
	/// <summary>
	/// Pairs a finished search with its result list, which may be null, for the hand-off from Run
	/// to Update.
	/// </summary>
	public class CompletedSearch
	{
        public SearchParameters parameters;
        public List<MiiversePost> posts;

        public CompletedSearch(SearchParameters p, List<MiiversePost> list)
        {
            parameters = p;
            posts = list;
        }
    }
}
