/*
 * Snapshot of one input point's index and position, stamped with the frame it was created in.
 * Clone copies all three values, keeping the original frame.
 */
using UnityEngine;

namespace CaltaLia
{
	public class InputInfo
	{
		public int index { get; private set; }
		public Vector2 position { get; private set; }
		public int frame { get; private set; }

		public InputInfo (int index, Vector2 position) {
			this.index = index;		
			this.position = position;
			this.frame = Time.frameCount;
		}

		public InputInfo Clone () {
			return (InputInfo)MemberwiseClone();
		}
	}
}
