/*
 * Pools reusable objects in named sub-pools keyed by string, with the empty string as the default
 * pool. CheckOut pops the most recently returned object from the named list, or creates one if the
 * list is empty, then runs the type's check-out hook. CheckIn runs the check-in hook and pushes
 * the object onto the named list. ObjectPool and ThreadSafeObjectPool are per-type singletons that
 * forward the hooks to the object's own methods, and the thread-safe variant locks the pool around
 * check-out and check-in.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class PoolList<T> : List<T>
{
}

public class PoolDictionary<T> : Dictionary<string, PoolList<T>>
{
}


public abstract class BasePool<T>
{
    /// <summary>
    /// Maps each pool name to its list of idle objects; GetPool creates a list when a name is first
    /// seen.
    /// </summary>
    protected PoolDictionary<T> _pool = new PoolDictionary<T>();
    /// <summary>
    /// Net count of objects out across all pools: each CheckOut adds one and each CheckIn subtracts
    /// one, whatever the pool name.
    /// </summary>
    protected int _numCheckedOut = 0;

    protected abstract void CheckOutImpl(T objectToCheckOut);

    protected abstract void CheckInImpl(T objectToCheckIn);

    protected abstract T Create(string poolName);

    protected void PrintStatsStart(StringBuilder b)
    {
        // Append.
        b.Append("\n<" + typeof(T) + "> Stats\n");
    }

    protected void PrintStatsEnd(StringBuilder b)
    {
        // Append.
        b.Append("<" + typeof(T) + "> End Stats\n");
    }

    protected virtual void PrintStatsBody(StringBuilder b)
    {
        // Append.
        b.Append("\tChecked out:" + _numCheckedOut + "\n");
        b.Append("\tPool counts:\n");

        foreach (KeyValuePair<string, PoolList<T>> kvp in _pool)
        {
            // Append.
            b.Append("\t\t" + kvp.Key + ":" + kvp.Value.Count + "\n");
        }
    }

    /// <summary>
    /// The report is built in one builder so it is logged as a single message, and subclasses can
    /// extend the body by overriding PrintStatsBody.
    /// </summary>
    protected void PrintStats()
    {
        StringBuilder b = new StringBuilder();
        PrintStatsStart(b);
        PrintStatsBody(b);
        PrintStatsEnd(b);
        Debug.Log(b.ToString());
    }

    public T CheckOut(string poolName = "")
    {
        ++_numCheckedOut;

        PoolList<T> pool = GetPool(poolName);

        // Taking from the end avoids shifting elements; with three idle objects, index 2 is
        // returned and removed.
        if (pool.Count > 0)
        {
            T t = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);

            CheckOutImpl(t);

            return t;
        }

        // An empty or newly made pool falls through to Create, so a fresh object is made rather
        // than waiting for a return.
        T newT = Create(poolName);

        CheckOutImpl(newT);

        return newT;
    }

    public void CheckIn(T t)
    {
        CheckIn(t, "");
    }

    /// <summary>
    /// The object joins whichever pool is named here, which need not be the one it came from.
    /// </summary>
    public void CheckIn(T t, string poolName)
    {
        --_numCheckedOut;

        CheckInImpl(t);

        GetPool(poolName).Add(t);
    }

    /// <summary>
    /// Registers an empty list for an unseen name, so callers always get a list back.
    /// </summary>
    protected PoolList<T> GetPool(string poolName)
    {
        if (!_pool.ContainsKey(poolName))
        {
            _pool.Add(poolName, new PoolList<T>());
        }

        return _pool[poolName];
    }

    /// <summary>
    /// Pre-fills a pool with count new objects without running the check-in hook or changing the
    /// counter; a count of zero or less adds nothing.
    /// </summary>
    protected virtual void CacheMany(string poolName, int count)
    {
        PoolList<T> pool = GetPool(poolName);
        for (int i = 0; i < count; ++i)
        {
            T t = Create(poolName);
            pool.Add(t);
        }
    }
}

/////////////////////////////////////////////////////////////////////////////////////
// ObjectPool class

public class ObjectPool<T> : BasePool<T>
    where T : PoolableObject, new()
{
    // Protected data

    static private ObjectPool<T> _instance;
    private GameObject _organizingObject;

    // Public methods

    // This function is the only way to get the object
    static public ObjectPool<T> Instance()
    {
        // The first call creates the pool along with a GameObject named after the pooled type.
        if (_instance == null)
        {
            GameObject org = new GameObject("__ObjectPool__" + typeof(T));
            _instance = new ObjectPool<T>();
            _instance._organizingObject = org;
        }

        return _instance;
    }

    protected override void CheckOutImpl(T objectToCheckOut)
    {
        objectToCheckOut.CheckOut();
    }

    protected override void CheckInImpl(T objectToCheckIn)
    {
        objectToCheckIn.CheckIn();
    }

    protected override T Create(string poolName)
    {
        // For a value-type T, default is non-null, so the default value is returned; for a
        // reference type it is null, and a new instance is constructed.
        T t = default(T);
        if (t != null)
        {
            t = default(T);
            return t;
        }
        else
        {
            return new T();
        }
    }
}

public abstract class ThreadSafeBasePool<T>
{
   protected ThreadSafeBasePool()
   {

   }
   protected void PrintStats()
   {
      string str = string.Empty;
      str = "Pool " + typeof(T) + " Checked Out: " + _numCheckedOut;

      foreach (KeyValuePair<string, PoolList<T>> kvp in _pool)
      {
         str += ("\n\t" + kvp.Key + " : " + kvp.Value.Count);
      }

      Debug.Log(str);
   }

   protected abstract void CheckOutImpl(T objectToCheckOut);

   protected abstract void CheckInImpl(T objectToCheckIn);

   protected abstract T Create(string poolName);

   protected PoolDictionary<T> _pool = new PoolDictionary<T>();
   protected int _numCheckedOut = 0;

   public T CheckOut(string poolName = "")
   {
      // Locking on the pool keeps the counter update, list pop and hook call together with respect
      // to CheckIn on other threads.
      lock (this)
      {
         ++_numCheckedOut;

         PoolList<T> pool = GetPool(poolName);

         if (pool.Count > 0)
         {
            T t = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);

            CheckOutImpl(t);

            return t;
         }

         T newT = Create(poolName);

         CheckOutImpl(newT);

         return newT;
      }
   }

   public void CheckIn(T t)
   {
      CheckIn(t, String.Empty);
   }

   public void CheckIn(T t, string poolName)
   {
      lock (this)
      {
         --_numCheckedOut;

         CheckInImpl(t);

         GetPool(poolName).Add(t);
      }
   }

   protected PoolList<T> GetPool(string poolName)
   {
      if (!_pool.ContainsKey(poolName))
      {
         _pool.Add(poolName, new PoolList<T>());
      }

      return _pool[poolName];
   }

   protected virtual void CacheMany(string poolName, int count)
   {
      PoolList<T> pool = GetPool(poolName);
      for (int i = 0; i < count; ++i)
      {
         T t = Create(poolName);
         pool.Add(t);
      }
   }
}

public class ThreadSafeObjectPool<T> : ThreadSafeBasePool<T> where T : ThreadSafePoolableObject, new()
{

   static ThreadSafeObjectPool<T> _instance;
   static private object s_staticLock = new object();

   static public ThreadSafeObjectPool<T> Instance()
   {
      // The static lock ensures that concurrent first calls create only one instance.
      lock (s_staticLock)
      {
         // This function is the only way to get the object
         if (_instance == null)
         {
            _instance = new ThreadSafeObjectPool<T>();

         }

         return _instance;
      }
   }
   
   protected override void CheckOutImpl(T objectToCheckOut)
   {
      objectToCheckOut.CheckOut();
   }

   protected override void CheckInImpl(T objectToCheckIn)
   {
      objectToCheckIn.CheckIn();
   }

   protected override T Create(string poolName)
   {
      T t = default(T);
      if (t != null)
      {
         t = default(T);
         return t;
      }
      else
      {
         return new T();
      }
   }

}
