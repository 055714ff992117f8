/*
 * Serializable playtest settings: the selected sphere index and one top-speed and handling pair
 * per sphere. SetDefault sizes the array to the sphere progression and copies each sphere's stats
 * from it.
 */
using Fenlano;

[System.Serializable]
public class PlaytestData
{
	public int currentlySelected;
	public PlaytestSphereProps[] spheresProps;

	public void SetDefault()
	{
		currentlySelected = 0;
		spheresProps = new PlaytestSphereProps[EconomyConfig.fenlanoSpheresProgression.Length];
		
		for(int i = 0; i < spheresProps.Length; i++)
		{
			spheresProps[i] = new PlaytestSphereProps();
			spheresProps[i].topSpeed = EconomyConfig.fenlanoSpheresProgression[i].topSpeed;
			spheresProps[i].handling = EconomyConfig.fenlanoSpheresProgression[i].handling;
		}
	}
}

[System.Serializable]
public class PlaytestSphereProps
{
	public float topSpeed;
	public float handling;
}
