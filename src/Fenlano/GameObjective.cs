/*
 * Pairs a mission type with an untyped payload; the parameterless form means no mission and no
 * data.
 */
namespace Fenlano
{
	public class GameObjective
	{
		public MissionTypes missionType;
		public object data;

		public GameObjective () {
			missionType = MissionTypes.NoMission;
			data = null;
		}

		public GameObjective (MissionTypes missionType, object data) {
			this.missionType = missionType;
			this.data = data;
		}

		public void Set (MissionTypes missionType, object data){
			this.missionType = missionType;
			this.data = data;
		}
	}
}
