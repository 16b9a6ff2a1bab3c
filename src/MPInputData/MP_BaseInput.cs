/*
 * Builds and caches per-player input names for the Xbox One and PlayStation layouts, and maps
 * players to controller numbers or WiiU channels. Player 0 stands for every controller:
 * CommonInput gives it controllers 1 to 4 and MP_WIIU channels 0 to 3, while player n gets
 * controller n or channel n-1. Each name table is built on first use into a static array indexed
 * by player and button or axis, and the getters read those names through MPInputWrapper.
 */
using UnityEngine;
using System.Collections.Generic;
using MPInputData;

namespace MPInputData
{
	public class CommonInput
	{
		public const int MAX_PLAYERS = 5;
		public const string JOYSTICK_PREFIX = "joystick ";
		public const string BUTTON_PREFIX = "button ";
		public const string INPUT_SEP = "_";
		/// <summary>
		/// Indexed by player 0 to MAX_PLAYERS-1; GetControllersForPlayer with a player outside that
		/// range throws IndexOutOfRangeException.
		/// </summary>
		private static List<uint> [] controllersForPlayer = null;
		private static void initControllersForPlayers()
		{
			controllersForPlayer = new List<uint>[MAX_PLAYERS];
			for (int i = 0; i < MAX_PLAYERS; i++)
			{
				var list = new List<uint>();
				// Player 0 gets controllers 1 to MAX_PLAYERS-1, that is 1 to 4; each other player
				// gets only its own number.
				if (i <= 0)
				{
					for (int j = 1; j < MAX_PLAYERS; j++)
					{
						list.Add((uint)j);
					}
				}
				else
				{
					list.Add((uint)i);
				}
				controllersForPlayer[i] = list;
			}
		}
		
		public static List<uint> GetControllersForPlayer(int player)
		{
			if (controllersForPlayer == null)
			{
				initControllersForPlayers();
			}
			return controllersForPlayer[player];
		}
	}
		
	public class MP_XboxOne
	{
		public const string INPUT_PREFIX = "XBO_";
		private static int BUTTON_COUNT = 10;
		private static int AXIS_COUNT = 10;
		public enum Button
		{
			A, B, X, Y, LB, RB, Select, Start, L3, R3
		}
		private static string[,] buttonNamesForPlayer;
		private static void initButtonNames()
		{
			buttonNamesForPlayer = new string[CommonInput.MAX_PLAYERS, BUTTON_COUNT];
			string joystickNumber;
			for(int j = 0; j < CommonInput.MAX_PLAYERS; j++)
			{
				// Player 0 reads "joystick button i", which Unity answers for any joystick, while
				// player 2 reads "joystick 2 button i".
				joystickNumber = ((j > 0)?j + " ":string.Empty);
				for(int i = 0; i < BUTTON_COUNT; i++)
				{
					buttonNamesForPlayer[j, i] = "joystick " + joystickNumber + "button " + i;
				}
			}
		}
		
		public static bool GetButton(MP_XboxOne.Button button, int player, bool justPushed)
		{
			if(buttonNamesForPlayer == null)
			{
				initButtonNames();
			}
			if(justPushed)
				return MPInputWrapper.GetKeyDown(buttonNamesForPlayer[player, (int)button]);
            else
				return MPInputWrapper.GetKey(buttonNamesForPlayer[player, (int)button]);
		}
		
		
		public enum Axis
		{
			/// <summary>
			/// Values are axis numbers from 1 with 3 skipped, so RS_H is 4, LT is 8 and RT is 9.
			/// </summary>
			LS_H = 1, LS_V, RS_H = 4, RS_V, DPAD_H, DPAD_V, LT, RT
		}
		
	    private static string[,] axisNamesForPlayer;
		private static void initAxisNames()
		{
			axisNamesForPlayer = new string[CommonInput.MAX_PLAYERS, AXIS_COUNT];
			for(int i = 0; i < CommonInput.MAX_PLAYERS; i++)
			{
				// Fills slots 0 to 8 from values 1 to 9; value 3 has no enum name, so slot 2 holds
				// the digit text, as in "XBO_1_3".
				for(int j = 1; j < AXIS_COUNT; j++)
				{
					axisNamesForPlayer[i, j - 1] = INPUT_PREFIX + i + "_" + ((Axis)j).ToString();
				}
			} 
		}
		
		public static float GetAxisValue(MP_XboxOne.Axis axis, int player)
		{
			if(axisNamesForPlayer == null)
			{
				initAxisNames();
			}
			// The axis value minus one picks the slot, so LT (8) for player 1 reads slot 7,
			// "XBO_1_LT".
			return MPInputWrapper.GetAxis(axisNamesForPlayer[player, (int)axis - 1]);
		}
	}
	
	// Used for PS3, PSP2, PS4
	public class MP_PS
	{
		public const string INPUT_PREFIX = "PS_";
		private static int BUTTON_COUNT = 10;
		private static int AXIS_COUNT = 10;
		public enum Button
		{
			Cross, Circle, Square, Triangle, L1, R1, Select, Start, L3, R3
		}
		
		private static string[,] buttonNamesForPlayer;
		private static void initButtonNames()
		{
			buttonNamesForPlayer = new string[CommonInput.MAX_PLAYERS, BUTTON_COUNT];
			string joystickNumber;
			for(int j = 0; j < CommonInput.MAX_PLAYERS; j++)
			{
				joystickNumber = ((j > 0)?j + " ":string.Empty);
				for(int i = 0; i < BUTTON_COUNT; i++)
				{
					buttonNamesForPlayer[j, i] = "joystick " + joystickNumber + "button " + i;
				}
			}
		}
		
		public static bool GetButton(MP_PS.Button button, int player, bool justPushed)
		{
			return false;
		}
		
		public enum Axis
		{
			// Since There is no LY in official definition, it is replaced by LS_V
			// Triggers (L2 and R2) seemed to have an offset in official definitions,
			// thus being 9 and 10 instead their respectful consoles 8 and 9
			LS_H = 1, LS_V, RS_H = 4, RS_V, DPAD_H, DPAD_V, L2 = 9, R2 = 10
		}
		private static string[,] axisNamesForPlayer;
		private static void initAxisNames()
		{
			axisNamesForPlayer = new string[CommonInput.MAX_PLAYERS, AXIS_COUNT];
			for(int i = 0; i < CommonInput.MAX_PLAYERS; i++)
			{
				// Runs j up to AXIS_COUNT inclusive, so slots 0 to 9 are filled and R2 (10) lands
				// in slot 9; values 3 and 8 have no name and become "PS_n_3" and "PS_n_8".
				for(int j = 1; j <= AXIS_COUNT; j++)
				{
					axisNamesForPlayer[i, j - 1] = INPUT_PREFIX + i + "_" + ((Axis)j).ToString();
				}
			} 
		}
		
		public static float GetAxisValue(MP_PS.Axis axis, int player)
		{
			if(axisNamesForPlayer == null)
			{
				initAxisNames();
			}
			// For L2 (9) and player 2 this reads slot 8, "PS_2_L2".
			return MPInputWrapper.GetAxis(axisNamesForPlayer[player, (int)axis - 1]);
		}
	}
	
	// Used for WiiU
	public class MP_WIIU
	{
		/// <summary>
		/// Unlike CommonInput, channels are zero-based: player 0 gets channels 0 to 3 and player 3
		/// gets channel 2. A new list is built on each call.
		/// </summary>
		public static List<uint> GetChannelsForPlayer(int player)
		{
			List<uint> channels = new List<uint>();
			if (player <= 0)
			{
				channels.Add(0);
				channels.Add(1);
				channels.Add(2);
				channels.Add(3);
			}
			else
			{
				channels.Add((uint)(player - 1));
			}
			return channels;
		}
	}
}
