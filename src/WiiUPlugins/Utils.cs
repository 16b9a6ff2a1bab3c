/*
 * Static helpers for the plugins: one shared random generator and a record of the Miiverse thread
 * ID.
 */
using System;

namespace WiiUPlugins
{
    public class Utils
    {
        public Utils()
        {
        }

        static int s_miiverseThreadID = -1; //must be initializedby unity
        static bool s_isThreadIDSet = false;
        static uint s_lastError = 0;
        
        /// <summary>
        /// Seeded from the clock; the int cast keeps only the low 32 bits of the tick count.
        /// </summary>
        private static System.Random s_random = new System.Random((int)DateTime.Now.Ticks);
        public static System.Random GetRandom()
        {
            return Utils.s_random;
        }

        public static void SetMiiverseThreadID(int threadID)
        {
            s_miiverseThreadID = threadID;
            // Records that the ID has been set.
            s_isThreadIDSet = true;
        }

        public static void ViewError(uint errorCode)
        {

        }


        public static void ViewBackgroundError(uint errorCode)
        {

        }

        public static void ViewErrorDeferred()
        {

        }
    }
}
