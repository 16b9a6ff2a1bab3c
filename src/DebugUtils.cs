/*
 * Provides an assertion that throws a plain Exception with the given message, or a default one,
 * when its condition is false; calls compile away unless DEBUG is defined.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization.Formatters.Binary;

public class DebugUtils
{
    [Conditional("DEBUG")]
    static public void Assert(bool condition, string msg = null)
    {
        if (!condition)
        {
            if (msg == null)
            {
                throw new Exception("Assert failed");
            }
            else
            {
                throw new Exception(msg);
            }
        }
    }
}
