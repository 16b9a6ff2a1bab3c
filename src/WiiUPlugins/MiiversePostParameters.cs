/*
 * Holds the values for a Miiverse post and for a search. PostParameters is one shared instance
 * that Instance() clears on every call, so values set through an earlier result are lost when
 * anyone calls it again. SearchParameters are pooled: each check-out clears the key and takes a
 * fresh ID, and two of them compare equal by search key alone.
 */
using System;
using UnityEngine;

namespace WiiUPlugins
{
    public class PostParameters
    {
        private PostParameters()
        {
        }

        static PostParameters s_postParameters = new PostParameters();

        public static PostParameters Instance()
        {
            s_postParameters.Reset();
            return s_postParameters;
        }

        public void AttachScreenshot(Texture2D tex)
        {
            // Cleared first, so a rejected texture also removes any earlier screenshot.
            this.screenshot = null;
            if (tex.width != 800 || tex.height != 450)
            {
                UnityEngine.Debug.LogWarning("Miiverse post texture must be 800x450");
                return;
            }

            if(tex.format != TextureFormat.ARGB32)
            {
                UnityEngine.Debug.LogWarning("Miiverse post texture must be ARGB32");
                return;
            }

            this.screenshot = tex;

        }

        public Texture2D GetAttachedScreenshot()
        {
            return screenshot;
        }

        /// <summary>
        /// Two bytes per char, high byte first, the inverse of MiiversePost.GetAppDataAsString: "A"
        /// gives 0x00, 0x41.
        /// </summary>
        public void SetAppDataAsString(string s)
        {
            char[]chars = s.ToCharArray();
            byte[]bytes = new byte[chars.Length*2];
            for(int i =0; i < chars.Length; i++)
            {
                bytes[i * 2] = (byte)((chars[i]&0xFF00) >> 8);
                bytes[i * 2 + 1] = (byte)( (chars[i]&0x00FF));
            }
            this.appData = bytes;
        }

        void Reset()
        {
            this.searchKeys = null;
            this.topic = null;
            this.text = null;
            this.screenshot = null;
            this.appData = null;
            maxBodyLength = 100;
        }

        public string[] searchKeys;
        public string topic;
        public string text;
        Texture2D screenshot;
        public byte[] appData;
        public int maxBodyLength = 100;

    }

    public class SearchParameters : PoolableObject
    {
        public String searchKey;
        public bool includeSpoilers;
        public int postsToDownload = 5;
        public int ID = 0;
        static int s_ID = 0;

        void PoolableObject.CheckOut()
        {
            searchKey = null;
            // Post-increment, so the first check-out gets ID 0; includeSpoilers and
            // postsToDownload keep the previous user's values.
            ID = s_ID++;
        }

        void PoolableObject.CheckIn()
        {
            //Nothing to clean up in search parameters. Include so we maintain Poolable
        }

        /// <summary>
        /// Only searchKey counts, so differing IDs or download counts still compare equal;
        /// GetHashCode follows the same key.
        /// </summary>
        public override bool Equals(object obj)
        {
            var p = obj as SearchParameters;
            if(p == null)
            {
                return false;
            }
            return p.searchKey == this.searchKey;
        }

        public override int GetHashCode()
        {
            return searchKey == null ? 0 : searchKey.GetHashCode();
        }

        public SearchParameters Clone()
        {
            // Only the key is copied; other fields take their declared defaults.
            SearchParameters result = new SearchParameters();
            result.searchKey = searchKey;
            return result;
        }

        public override string ToString()
        {
            return "Search Key:" + searchKey;
        }
    }
}
