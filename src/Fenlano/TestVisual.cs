/*
 * On start, creates a GameObject named Hornet with a Hornet view whose parts are all level 1, then
 * hands that view to the VisualSphereGameController on this object, whose SetView switches it to
 * game mode.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Fenlano
{
	public class TestVisual : MonoBehaviour
	{
		VisualHornetView hornetView;

		void Start()
		{
			GameObject go = new GameObject();
			hornetView = go.AddComponent<VisualHornetView>();
			go.name = "Hornet";
			hornetView.SetLevels(1, 1, 1);

			VisualSphereGameController hornetController = GetComponent<VisualSphereGameController>();
			hornetController.SetView(hornetView);
		}

		private IEnumerator NewParts()
		{
			while (true)
			{
				hornetView.SetLevels(Random.Range(1, 5), Random.Range(1, 5), Random.Range(1, 5));
				yield return new WaitForSeconds(1);
			}
		}
	}
}
