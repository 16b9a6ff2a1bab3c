/*
 * Caches Miiverse posts once each by post ID and groups them by the search term they arrived
 * under, with the term sets sharing the same post objects as the main table. AddToCache adds a
 * batch under a term, trims the main table to its maximum and prunes trimmed posts from the batch.
 * Removing a post frees its face data and drops it from every term set, while RemoveSearch drops a
 * term and frees only the posts no other term still references. PostHash keeps each set's post
 * time range, recomputed lazily after removals.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace WiiUPlugins
{
    public class MiiversePostCache
    {
        /// <summary>
        /// Receives how many posts should go and the cache, and is expected to remove them through
        /// RemovePost; any shortfall is taken by the default trim.
        /// </summary>
        public delegate void TrimFunction(int numToTrim, MiiversePostCache cache);
        /// <summary>
        /// Null leaves all trimming to DefaultTrimFunction.
        /// </summary>
        TrimFunction _trimFunction = null; //Default
        int _maxSize = 200;
        PostHash _postHash = new PostHash();
        SearchTermToPost _searchTermHash = new SearchTermToPost();

        

        public MiiversePostCache()
        {

        }

        public void SetMaxSize(int maxSize)
        {
            _maxSize = maxSize;
            // Lowering the limit trims at once, but lists handed to earlier AddToCache calls are
            // not pruned.
            TrimToCount(_maxSize);
        }

        public void SetTrimFunction(TrimFunction f)
        {
            _trimFunction = f;
        }

        /// <summary>
        /// Removes the first numToTrim posts in dictionary enumeration order, not by post time.
        /// Posts are collected first because removing from the dictionary inside its foreach would
        /// break the enumeration. At least one post is taken, as the count is checked after the
        /// add; TrimToCount only calls this with a positive count.
        /// </summary>
        void DefaultTrimFunction(int numToTrim, MiiversePostCache cache)
        {
            List<MiiversePost> postsToDelete = new List<MiiversePost>();
            foreach (KeyValuePair<string,MiiversePost> kvp in _postHash)
            {
                postsToDelete.Add(kvp.Value);
                numToTrim--;
                if (numToTrim <= 0)
                    break;
            }

            for(int i = 0; i < postsToDelete.Count;i++)
            {
                RemovePost(postsToDelete[i]);
            }
        }

        public MiiversePost GetPost(string postID)
        {
            if(_postHash.ContainsKey(postID))
            {
                return _postHash.Get(postID);
            }
            return null;
        }

        /// <summary>
        /// Returns the live set for the term, not a copy, or null for an unknown term.
        /// </summary>
        public PostHash GetPosts(string searchTerm)
        {
            if (_searchTermHash.ContainsKey(searchTerm))
            {
                return _searchTermHash[searchTerm];
            }
            return null;
        }

        public int GetCount(string searchTerm)
        {
            if (_searchTermHash.ContainsKey(searchTerm))
            {
                return _searchTermHash[searchTerm].GetCount();
            }
            return 0;
        }

        public int GetCount()
        {
            return _postHash.GetCount();
        }

        /// <summary>
        /// With 205 posts and count 200, 5 must go. The custom function runs first, then the
        /// default trim removes whatever is still over. Returns how many posts both removed.
        /// </summary>
        public int TrimToCount(int count)
        {
            if (_postHash.GetCount() <= count)
            {
                return 0;
            }
            int startCount = _postHash.GetCount();
            int numToRemove = startCount - count;
            UnityEngine.Debug.Log("Trim to count: " + count + " number to remove:" + numToRemove);

            if (_trimFunction != null)
            {
                _trimFunction(numToRemove, this);
            }

            // Recounted because the custom function may remove any number of posts, or none.
            numToRemove = _postHash.GetCount() - count;
            if (numToRemove > 0)
            {
                DefaultTrimFunction(numToRemove, this);
            }


            return startCount - _postHash.GetCount();
        }



        //We need to trim all posts that are in the cache but are for the search.
        //  the results have already tracked the posts in the cache, but we are also tracking posts for all recency
        public void AddToCache(string searchTerm, List<MiiversePost> list)
        {
            // A null list adds nothing, yet the trim still runs.
            for (int i = 0; list != null && i < list.Count; i++)
            {
                AddPost(searchTerm, list[i]);
            }

            int numberTrimmed = TrimToCount(_maxSize);
            if (numberTrimmed > 0 && list != null)
            {
                //Our results should be iterated through and removed all posts that do not still exist in the cache
                //Search from the oldest first
                for(int i = list.Count-1; i >= 0; i-- )
                {
                    MiiversePost p = list[i];
                    // Checked by ID, so a list entry whose ID was already cached stays if the
                    // cached copy survived.
                    if(!_postHash.ContainsKey(p.postID))
                    {
                        list.RemoveAt(i);
                    }
                }
            }
        }


        /// <summary>
        /// True when no search term set holds the post's ID, meaning nothing but the main table
        /// keeps it.
        /// </summary>
        bool IsDanglingPost(MiiversePost post)
        {
            foreach(KeyValuePair<string,PostHash> kvp in _searchTermHash)
            {
                if(kvp.Value.ContainsKey(post.postID))
                {
                    return false;
                }
            }

            return true;
        }

        public int RemoveSearch(string searchTerm)
        {
            int counter = 0;
            if(_searchTermHash.ContainsKey(searchTerm))
            {
                PostHash postHash = _searchTermHash[searchTerm];
                // The term is removed before the scan so its own set does not count as a
                // reference. With a post under terms a and b, removing a keeps it and removing b
                // afterwards deletes it.
                _searchTermHash.Remove(searchTerm);
                foreach(KeyValuePair<string,MiiversePost>  kvp in postHash)
                {
                    if (IsDanglingPost(kvp.Value))
                    {
                        _postHash.Remove(kvp.Value);
                        kvp.Value.FreeMiiFaceData();//This fixes the memory leak issue
                        counter++;
                    }
                }
            }

            return counter;
        }

        //Expensive, this iterates all of them
        public bool RemovePost(MiiversePost p)
        {
            // Face data is freed even when the post is not in the cache.
            p.FreeMiiFaceData();
            bool removed = _postHash.Remove(p);
            if(removed)
            {
                // Term sets are scanned only if the main table held the post.
                foreach(KeyValuePair<string,PostHash> kvp in _searchTermHash)
                {
                    kvp.Value.Remove(p);
                }
            }
            return removed;
        }

        /// <summary>
        /// Returns false when the ID is already cached, and the stored post is then kept, under the
        /// term too. A term's set is created on first use.
        /// </summary>
        bool AddPost(String searchKey, MiiversePost post)
        {
            bool added = true;
            if (_postHash.ContainsKey(post.postID))
            {
                added = false;
                // Swaps in the cached instance so the term set shares the object already stored.
                post = _postHash.Get(post.postID);
            }
            else
            {
                _postHash.Add(post.postID, post);
            }

            if (_searchTermHash.ContainsKey(searchKey))
            {
                PostHash ph = _searchTermHash[searchKey];
                if (ph.ContainsKey(post.postID))
                {
                    //Already added, just skip.
                }
                else
                {
                    ph.Add(post.postID, post);
                }
            }
            else
            {
                PostHash ph = new PostHash();
                _searchTermHash.Add(searchKey, ph);
                ph.Add(post.postID, post);
            }

            return added;
        }


        public void PrintStats(StringBuilder b)
        {
            b.AppendLine("MiiversePostCache stats");
            b.AppendLine("\t Total Posts:" + GetTotalPosts());
            long size = CalculateSize();
            // Size is also shown in megabytes of 1048576 bytes.
            b.AppendLine("\t Total Size:" + size + "(" + (size / 1048576.0f) + "m)" );
            foreach (KeyValuePair<string,PostHash> kvp in _searchTermHash)
            {
                b.AppendLine("\t\tSearch Term:" + kvp.Key);
                b.AppendLine("\t\t\tCount: " + kvp.Value.GetCount());
                // Newest is printed first; a set emptied by removals shows long.MinValue to
                // long.MaxValue.
                b.AppendLine("\t\t\tDate range: " + kvp.Value.GetNewestPostTime() + " to " + kvp.Value.GetOldestPostTime());
            }
        }

        public int GetTotalPosts()
        {
            return _postHash.GetCount();
        }

        /// <summary>
        /// Sums the per-post estimates over the main table, so a post listed under several terms
        /// counts once.
        /// </summary>
        public long CalculateSize()
        {
            long result = 0;
            foreach(KeyValuePair<string,MiiversePost> kvp in this._postHash)
            {
                result += kvp.Value.CalculateSize();
            }
            return result;
        }
    }

    /// <summary>
    /// Post set keyed by ID that also tracks the newest and oldest osTime of its posts.
    /// </summary>
    public class PostHash
    {
        Dictionary<string, MiiversePost> _dict = new Dictionary<string, MiiversePost>();
        /// <summary>
        /// Start values for an empty set, so the first Add sets both bounds.
        /// </summary>
        long _newestPostTime = long.MinValue;
        long _oldestPostTime = long.MaxValue;
        /// <summary>
        /// Set by a successful removal; the bounds are then rebuilt on the next read.
        /// </summary>
        bool _areTimesDirty = false;

        public PostHash()
        {

        }

        public void Add(String postID, MiiversePost p)
        {
            // Dictionary.Add throws on a repeated ID, so callers check ContainsKey first.
            _dict.Add(postID,p);
            if (p.osTime > _newestPostTime)
            {
                _newestPostTime = p.osTime;
            }
            if (p.osTime < _oldestPostTime)
            {
                _oldestPostTime = p.osTime;
            }
        }


        public int GetCount()
        {
            return _dict.Count;
        }

       
        /// <summary>
        /// Public GetEnumerator lets foreach walk the set as key/value pairs.
        /// </summary>
        public Dictionary<string, MiiversePost>.Enumerator GetEnumerator()
        {
            return _dict.GetEnumerator();
        }

        public MiiversePost Get(string postID)
        {
            if (ContainsKey(postID))
                return _dict[postID];
            return null;
        }

        public bool ContainsKey(string postID)
        {
            return _dict.ContainsKey(postID);
        }

        public bool Remove(MiiversePost p)
        {
            bool removed = _dict.Remove(p.postID);
            _areTimesDirty = _areTimesDirty || removed;
            return removed;
        }

        public long GetOldestPostTime()
        {
            if (_areTimesDirty)
            {
                RecalculatePostTimeRange();
            }
            return _oldestPostTime;
        }

        public long GetNewestPostTime()
        {
            if (_areTimesDirty)
            {
                RecalculatePostTimeRange( );
            }
            return _newestPostTime;
        }

        void RecalculatePostTimeRange()
        {
            _areTimesDirty = false;
            _newestPostTime = long.MinValue;
            _oldestPostTime = long.MaxValue;
            foreach (MiiversePost post in _dict.Values)
            {
                if (post.osTime > _newestPostTime)
                {
                    _newestPostTime = post.osTime;
                }

                if (post.osTime < _oldestPostTime)
                {
                    _oldestPostTime = post.osTime;
                }
            }
        }
    }

    //Specifically created to check if given post exists in any of the search queries
    public class SearchTermToPost : Dictionary<string,PostHash>
    {
        public SearchTermToPost() { }

        /// <summary>
        /// True when any term set holds the post's ID.
        /// </summary>
        public bool Contains(MiiversePost p)
        {
            var posthashEnum = this.Values.GetEnumerator();
            while(posthashEnum.MoveNext())
            {
                if (posthashEnum.Current.ContainsKey(p.postID))
                    return true;
            }
            return false;
        }
    }
}
