/*
 * Record of one mouse button's index, position and movement since the previous sample, stamped
 * with the frame it was created in. ToString formats all four values for logging.
 */
using UnityEngine;

namespace CaltaLia
{
	public class MouseButtonInfo
	{
		public int index { get; private set; }
		public Vector2 position { get; private set; }
		public Vector2 deltaPosition { get; private set; }
		public int frame { get; private set; }

		public MouseButtonInfo (int index, Vector2 position, Vector2 deltaPosition) {
			this.index = index;		
			this.position = position;
			this.deltaPosition = deltaPosition;
			this.frame = Time.frameCount;
		}

		public override string ToString ()
		{
			return string.Format("index:{0} position:{1} deltaPosition:{2} frameCount:{3}", index, position, deltaPosition, frame);
		}
	}
}
