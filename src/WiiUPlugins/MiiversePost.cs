/*
 * Holds one downloaded Miiverse post and turns its raw parts into usable values. On Wii U,
 * RenderMiiFace hands the pooled faceData to the shared Mii renderer and keeps the returned
 * request ID, and HandleOnMiiFaceReady accepts only the face with that ID before raising
 * OnMiiFaceReady. On other platforms a random placeholder face is built at once. The post also
 * estimates its memory size for the cache, decodes app data as big-endian UTF-16 and copies its
 * image bytes into a 320x120 texture.
 */
using System;
using UnityEngine;

namespace WiiUPlugins
{
    public class MiiversePost
    {
        /* Custom MiiversePost stuff, this should mimic the data structure returned by the API */
        public string postID = string.Empty;
        public string miiNickname;
        public string bodyText;
        public bool isSpoiler;
        public IntPtr postPtr = IntPtr.Zero;
        public byte[] postImageBytes;
        public byte[] appDataBytes;
        public MiiFaceData faceData;
        public event System.Action<MiiversePost, RenderedMiiFace> OnMiiFaceReady;

        public string topic;
        public uint yeahCount;
        public uint commentCount;
        public long osTime;
        public int feeling;

        private RenderedMiiFace miiFace;

        /// <summary>
        /// 0 until a Wii U render request is made; afterwards the ID the renderer gave that
        /// request.
        /// </summary>
        private int _miiFaceLoadingID = 0;

        /// <summary>
        /// One pixel buffer shared by every post and overwritten by each PopulateTexureFromBytes
        /// call.
        /// </summary>
        static Color[] s_colors = new Color[320*120];

        /// <summary>
        /// Estimate in bytes: each string counts two bytes per char plus one terminator char, so a
        /// 3-char nickname adds 8; byte arrays and the rendered face add their lengths.
        /// </summary>
        public long CalculateSize()
        {
            long result = 0;
            if (miiNickname != null)
                result += (miiNickname.Length+1) * 2;
            if (bodyText != null)
                result += (bodyText.Length + 1) * 2;
            if(appDataBytes != null)
                result += (appDataBytes.Length) ;
            if (postImageBytes != null)
                result += (postImageBytes.Length);
            if (miiFace != null)
            {
                result += miiFace.bytes.Length;
            }
            return result;
        }


        /// <summary>
        /// Warns if the post is collected while it still holds valid face data that was never
        /// checked back into the pool.
        /// </summary>
        ~MiiversePost()
        {
            if (this.faceData != null && this.faceData.isValid)
            {
                UnityEngine.Debug.LogWarning("WARNING: Miiverse Post destructor still has check out face data!");
            }
        }
        public void FreeMiiFaceData()
        {
            // Only valid data goes back to the pool, but the reference is dropped either way.
            if (faceData != null && faceData.isValid)
            {
                ThreadSafeObjectPool<MiiFaceData>.Instance().CheckIn(faceData);
            }
            faceData = null;
        }

        public bool NeedsFaceData()
        {
            return _miiFaceLoadingID == 0;
        }

        public void RenderMiiFace()
         {
            if (Platform.GetPlatform() == Platform.PlatformTypes.WIIU)
            {
                if (miiFace != null)
                {
                    if (OnMiiFaceReady != null)
                    {
                        OnMiiFaceReady.Invoke(this, miiFace);
                    }
                    return; //face has already been rendered, exit early
                }

                //Is there a background request pending? Or maybe we've already rendered and we don't need to make another request
                //Check if we are loading with an id and we must have a good faceData that is valid.
                if (_miiFaceLoadingID == 0 && faceData != null && faceData.isValid)
                {
                    // The Mii event is shared, so every waiting post hears every finished face and
                    // filters by ID.
                    Mii.Get().OnMiiFaceReady += this.HandleOnMiiFaceReady;
                    _miiFaceLoadingID = Mii.Get().AsynchRenderMiiFaceDataFromPointer(this.faceData);
                    // Ownership passes to the renderer here, so FreeMiiFaceData will not check
                    // this data in again.
                    this.faceData = null; //Mark as checked out
                }
            }
            else //this is the non-wiiu section
            {
                if (miiFace != null) //always send this so its initialized with OnMiiFaceReady = null
                {
                    if (OnMiiFaceReady != null)
                    {
                        OnMiiFaceReady.Invoke(this, miiFace);
                    }
                }
                else
                {
                    // Built synchronously, so OnMiiFaceReady fires before RenderMiiFace returns.
                    CreateDummyMiiFaceImage();
                }
            }
}

        private void CreateDummyMiiFaceImage()
        {
            RenderedMiiFace face = new RenderedMiiFace();
            face.width = 256;
            face.height = 256;
            face.bytes = new byte[256 * 256 * 4];

            for (int i = 0; i < face.bytes.Length / 4; i++)
            {
                face.bytes[i * 4] = (byte)(255.0 * Utils.GetRandom().NextDouble());
                face.bytes[i * 4 + 1] = (byte)(255.0 * Utils.GetRandom().NextDouble());
                face.bytes[i * 4 + 2] = (byte)(255.0 * Utils.GetRandom().NextDouble());
                face.bytes[i * 4 + 3] = (byte)(255.0 * Utils.GetRandom().NextDouble());
            }

            // Off Wii U no request is made, so this is 0 and the ID match in HandleOnMiiFaceReady
            // succeeds.
            face.id = _miiFaceLoadingID;
            HandleOnMiiFaceReady(face);
        }
        private void HandleOnMiiFaceReady(RenderedMiiFace miiFace)
        {
            // Faces for other posts' requests are ignored and the subscription is kept.
            if (miiFace.id == _miiFaceLoadingID)
            {
                this.miiFace = miiFace;
                // The face has come, so the post stops listening to the Mii event it was attached to.
                if (Platform.GetPlatform() == Platform.PlatformTypes.WIIU)
                {
                    Mii.Get().OnMiiFaceReady -= this.HandleOnMiiFaceReady;
                }
            
                if (OnMiiFaceReady != null)
                {
                    OnMiiFaceReady.Invoke(this, miiFace);
                }
                this.faceData = null;
            }
        }

        public string GetAppDataAsString()
        {
            // Empty, missing or odd-length data has no whole char and yields null.
            if (appDataBytes == null || appDataBytes.Length == 0 || appDataBytes.Length % 2 != 0)
            {
                return null;
            }
            char[] chars = new char[appDataBytes.Length / 2];
            for(int i =0; i < chars.Length; i++)
            {
                // High byte first: 0x00, 0x41 decodes to 'A'.
                chars[i] = (char)(appDataBytes[i * 2] << 8 |appDataBytes[i*2 + 1]);
            }
            return new string(chars);
        }

        public void PopulateTexureFromBytes(Texture2D texture)
        {
            if (postImageBytes == null)
            {
                return;
            }
            // A mismatched texture is resized to 320x120 RGBA32 before the pixels are written.
            if (texture.width != 320 || texture.height != 120 || texture.format != TextureFormat.RGBA32)
            {
                UnityEngine.Debug.LogWarning("WARNING: Resizing mii texture");
                texture.Resize(320, 120, TextureFormat.RGBA32, true);
            }

            for (int y = 0; y < 120; y++)
            {
                for (int x = 0; x < 320; x++)
                {
                    // Reading starts 18 bytes in, four bytes per pixel, so the array needs at
                    // least 18 + 320*120*4 = 153618 bytes.
                    int pos = 18 + (y * 320 + x) * 4;

                    // Bytes are stored blue, green, red, alpha and are reordered into RGBA here.
                    s_colors[y * 320 + x].r = postImageBytes[pos + 2] / 255.0f;
                    s_colors[y * 320 + x].g = postImageBytes[pos + 1] / 255.0f;
                    s_colors[y * 320 + x].b = postImageBytes[pos] / 255.0f;
                    s_colors[y * 320 + x].a = postImageBytes[pos + 3] / 255.0f;
                }
            }

            texture.SetPixels(s_colors);
            texture.Apply();

            texture.filterMode = FilterMode.Point;
            texture.wrapMode = TextureWrapMode.Clamp;
        }
    }
}
