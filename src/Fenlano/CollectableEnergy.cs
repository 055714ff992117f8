/*
 * Energy pickup that adds no behaviour to the base Collectable.
 */
using UnityEngine;

namespace Fenlano
{
	public class CollectableEnergy : Collectable
	{
	}
}
