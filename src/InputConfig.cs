/*
 * Global switches read by GeneralInput before it creates each input component; all of them default
 * to on.
 */
using UnityEngine;

public class InputConfig {
	public static bool useMouseInput = true;

	public static bool useTouchInput = true;

	public static bool useKeyboardInput = true;

	public static bool useDPadInput = true;
}
