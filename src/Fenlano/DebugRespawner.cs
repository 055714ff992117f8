/*
 * Builds a row of spawn buttons for the current level and respawns the player at the one picked.
 * Gameplay is found on the "Game" object, and the Level through SharedData or the "LEVEL" object.
 * Once a level is found, its buttons are rebuilt and cheatingUsed is cleared. Button ids choose
 * the level start (0), a numbered spawn point, or a point by the finish platform after every
 * checkpoint is activated.
 */
using UnityEngine;

namespace Fenlano
{
	public class DebugRespawner : MonoBehaviour
	{
		/// <summary>
		/// Static, so it is shared across instances; any spawn button sets it, and picking up a new
		/// level in Update clears it.
		/// </summary>
		public static bool cheatingUsed = false;

		private SharedData shared;
		public Selector spawnSelector;

		private bool haveSpawnPointsButtons;
		private Gameplay gameplay;

		private Level level;

		void Start()
		{
			gameplay = TryToGetGameplay();
			level = TryToGetLevel();

			if(level != null)
			{
				AddSpawnPointsButtons(level.GetNumberOfSpawnPoints_Debug());
			}
		}

		private Level TryToGetLevel()
		{
			GameObject levelObject = GameObject.Find("LEVEL");
			if(levelObject != null)
			{
				Level level = levelObject.GetComponent<Level>();
				if(level != null)
				{
					return level;
				}
			}
			return null;
		}

		private Gameplay TryToGetGameplay()
		{
			GameObject gameObject = GameObject.Find("Game");
			if(gameObject != null)
			{
				Gameplay gameplay = gameObject.GetComponent<Gameplay>();
				if(gameplay != null)
				{
					return gameplay;
				}
			}
			return null;
		}

		public void SetSharedData(SharedData shared)
		{
			this.shared = shared;
		}

		// Update is called once per frame
		void Update()
		{
			if(gameplay == null)
			{
				gameplay = TryToGetGameplay();
			}

			if(level == null)
			{
				if(haveSpawnPointsButtons)
				{
					RemoveChildren(spawnSelector.gameObject);
					haveSpawnPointsButtons = false;
				}

				// Retries every frame until a level is found; once shared data is set it is used
				// instead of the scene lookup.
				if(shared != null)
				{
					level = (Level)shared.level;
				}
				else
				{
					level = TryToGetLevel();
				}

				if(level != null)
				{
					cheatingUsed = false;
					AddSpawnPointsButtons(level.GetNumberOfSpawnPoints_Debug());
				}
			}
		}

		public void AddSpawnPointsButtons(int count)
		{
			if(haveSpawnPointsButtons)
			{
				RemoveChildren(spawnSelector.gameObject);
				haveSpawnPointsButtons = false;
			}
			// The loop is inclusive, so count spawn points give count+1 buttons with ids 0..count,
			// id 0 being the level start; count 3 gives ids 0, 1, 2, 3 plus the finish button.
			for(int i = 0; i <= count; i++)
			{
				SelectorButton button = LoadSelectorButton(i);
				button.offsetDisplayValue = 0;
				button.SetId(i);
				spawnSelector.AddButton(button);
				button.OnButtonSelected.AddListener(OnSpawnButtonSelected);
			}

			SelectorButton finishButton = LoadSelectorButton(count);
			finishButton.offsetDisplayValue = 0;
			// Id 1457 marks the finish button and is matched in OnSpawnButtonSelected.
			finishButton.SetId(1457);
			spawnSelector.AddButton(finishButton);
			finishButton.OnButtonSelected.AddListener(OnSpawnButtonSelected);

			haveSpawnPointsButtons = true;
		}

		private void RemoveChildren(GameObject target)
		{
			while(target.transform.childCount > 0)
			{
				// DestroyImmediate detaches the child at once, so childCount drops each pass; a
				// deferred Destroy would leave the count unchanged and the loop would not end.
				DestroyImmediate(target.transform.GetChild(0).gameObject);
			}
		}
			
		private SelectorButton LoadSelectorButton(int index)
		{
			var prefab =  Resources.Load("Prefabs/_Playtest/SelectorButton");
			GameObject go = Instantiate(prefab) as GameObject;
			go.name = "SelectorButton_" + index;
			return go.GetComponent<SelectorButton>();
		}

		private void OnSpawnButtonSelected(int index)
		{
			cheatingUsed = true;
			if(gameplay == null)
			{
				return;
			}

			if(index == 0)
			{
				gameplay.SetSpawnPoint(level.GetStartSpawnPoint());
				gameplay.Respawn();
			}
			else if(index == 1457)
			{
				if(level != null)
				{
					foreach(var item in level.checkpoints)
					{
						level.SetCheckpointActivated(item.triggerCollider, true);	
					}	
					foreach(var item in level.checkpointsV2)
					{
						level.SetCheckpointV2Activated(item.triggerCollider, true);	
					}	
				}
				Transform finish = GameObject.Find("FinishPlatform").transform;
				// A point 3 units down and half a unit forward in the platform's local space,
				// facing along its up axis.
				Vector3 pos = finish.TransformPoint(Vector3.down * 3 + Vector3.forward * 0.5f);
				OrientedPoint spawn = new OrientedPoint(pos, Quaternion.LookRotation(finish.up));
				gameplay.SetSpawnPoint(spawn);
				gameplay.Respawn();
			}
			else
			{
				// Button id n maps to debug spawn point n-1, because id 0 is the start point.
				OrientedPoint spawnPoint = level.GetSpawnpointByIndex_Debug(index-1);
				gameplay.SetSpawnPoint(spawnPoint);
				gameplay.Respawn();
			}
		}
	}
}
