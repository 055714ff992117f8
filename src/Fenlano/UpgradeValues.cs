/*
 * Groups speed, handling and energy values into one value type.
 */
namespace Fenlano
{
	public struct UpgradeValues
	{
		public float speed;
		public float handling;
		public float energy;

		public UpgradeValues (float speed, float handling, float energy)
		{
			this.speed = speed;
			this.handling = handling;
			this.energy = energy;
		}
	}
}
