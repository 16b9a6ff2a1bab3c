/*
 * Static account and friend queries that answer with fixed values and make no native or network
 * call: connecting reports success, the friend list is empty, the language code is zero, the
 * networked and quit checks report false, the token is null, and the ID and name getters return
 * empty strings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace WiiUPlugins
{
	public class AccountSystemBridge
	{
		
		public AccountSystemBridge ()
		{
		}
		
		static StringBuilder s_stringBuilder = new StringBuilder(1024);
		
		public static void Init()
		{
		}
		public static void Finalize_Lib()
		{			
		}			
				
		public static bool ConnectAsync()
		{
			return true;
		}
		
		/// <summary>
		/// errorCode is never written, so it keeps whatever value the caller passed in.
		/// </summary>
		public static bool GetConnectAsyncResult( ref uint errorCode )
		{
			return true;
		}
		
		public static int[] GetFriendListIDs()
		{
			return new int[0];
		}
		
		public static bool GetFriendPresenceLanguageCode(out byte languageCode)
		{
			languageCode = 0;
			return true;
		}
		
		public static bool AddRecentPlayRecords( string myName, List<string> opponentNames, List< byte > opponentLanguageCodes, List< uint > principalIds )
		{
			return true;
		}

        public static String GetIndependentServerToken(String clientID)
        {
            return null;
        }
		
		public static bool QuitApplication()
		{
			return false;
		}

	    public static bool IsCurrentAccountNetworked()
	    {
	        return false;
	    }

		public static string GetAccountID()
		{
			return string.Empty;
		}
		
		public static string GetMiiName()
		{
			return string.Empty;
		}
	}
}
