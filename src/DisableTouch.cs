/*
 * Turns off touch and mouse input in the wrapper when the object starts.
 */
using UnityEngine;

public class DisableTouch : MonoBehaviour
{
	void Start ()
	{
		MPInputWrapper.enableTouchInputs = false;
		MPInputWrapper.enableMouseInputs = false;
	}
}
