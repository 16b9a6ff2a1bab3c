/*
 * Maps the gamepad's raw battery states onto the shared MPBatteryLevel scale for a
 * GenericBatteryEvent subclass, through convertBatteryLevel.
 */
using UnityEngine;

public class GamePadBatteryEvent : GenericBatteryEvent
{
public GamePadBatteryEvent ()
	{
	}
	
	private void  Update (){
	}
	
	private void  CheckController (){

	}
	
	/// <summary>
	/// Raw states 0 to 6: charging is 0, then shutdown through max run from 1 to 6 in rising charge
	/// order.
	/// </summary>
	private enum battery_status{
		VPAD_BATTERY_LEVEL_CHARGE = 0,
		VPAD_BATTERY_LEVEL_SHUTDOWN = 1,
		VPAD_BATTERY_LEVEL_CRITICAL = 2,
		VPAD_BATTERY_LEVEL_LOW = 3,
		VPAD_BATTERY_LEVEL_MEDIUM = 4,
		VPAD_BATTERY_LEVEL_HIGH = 5,
		VPAD_BATTERY_LEVEL_MAX = 6,
	}
	
	/// <summary>
	/// Shutdown and critical both become CRITICAL_LEVEL. A value outside the enum matches no case
	/// and keeps the MEDIUM_LEVEL default set before the switch.
	/// </summary>
	private MPBatteryLevel convertBatteryLevel (battery_status battery){
		MPBatteryLevel batteryLevel = MPBatteryLevel.MEDIUM_LEVEL;
		switch (battery){
			case battery_status.VPAD_BATTERY_LEVEL_CHARGE: 
				batteryLevel = MPBatteryLevel.CHARGING;
				break;
			case battery_status.VPAD_BATTERY_LEVEL_SHUTDOWN: 
				batteryLevel = MPBatteryLevel.CRITICAL_LEVEL;
				break;
			case battery_status.VPAD_BATTERY_LEVEL_CRITICAL: 
				batteryLevel = MPBatteryLevel.CRITICAL_LEVEL;
				break;
			case battery_status.VPAD_BATTERY_LEVEL_LOW: 
				batteryLevel = MPBatteryLevel.LOW_LEVEL;
				break;
			case battery_status.VPAD_BATTERY_LEVEL_MEDIUM: 
				batteryLevel = MPBatteryLevel.MEDIUM_LEVEL;
				break;
			case battery_status.VPAD_BATTERY_LEVEL_HIGH: 
				batteryLevel = MPBatteryLevel.HIGH_LEVEL;
				break;
			case battery_status.VPAD_BATTERY_LEVEL_MAX: 
				batteryLevel = MPBatteryLevel.MAX_LEVEL;
				break;
		}
		return batteryLevel;
	}
}
