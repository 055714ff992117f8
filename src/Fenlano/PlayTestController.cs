/*
 * Drives the playtest settings panel. It fills selectors with buttons for spheres, stat steps,
 * available levels, models and environments, and keeps per-sphere top speed and handling in
 * PlaytestData, stored as JSON in UserPrefs. Its events let other code load levels, respawn, swap
 * the sphere model, or change environment, sound and music. Start opens the panel, which pauses
 * time, builds the buttons, loads saved data, then closes the panel. OnGUI shows a run timer that
 * Space restarts.
 */
using UnityEngine;
using Fenlano;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Fenlano
{
	public class PlayTestController : MonoBehaviour
	{
		public delegate void LevelSelected(int levelID, int levelVersion);
		public event LevelSelected OnLevelSelected;

		public delegate void SpawnpointSelected(int index);
		public event SpawnpointSelected OnSpawnpointSelected;

		public delegate void SphereModelSelected(FenlanoSphereModels model, int tireLevel, int bodyLevel, int coreLevel);
		public event SphereModelSelected OnSphereModelSelected;

		public delegate void EnvironmentSelected(int index);
		public event EnvironmentSelected OnEnvironmentSelected;

		public event System.Action OnSoundChanged;
		public event System.Action OnMusicChanged;

		public Selector levelSelector;
		public Selector sphereSelector;
		public Text topSpeedLabel;
		public Selector topSpeedSelector;
		public Text handlingLabel;
		public Selector handlingSelector;
		public Selector modelSelector;
		public Selector environmentSelector;
		public GameObject settingsPanel;
		public PropertySetter propertySetter;
		public Selector spawnSelector;
		public GameObject loadingIndicator;
		public SaveRecordPanel saveRecordPanel;
		public PlayRecordPanel playRecordPanel;

		private ILevel level;
		private IGameplay gameplay;

		private PlaytestData data;

		public Requirements requirements;

		public CaltaLia.GameTimer runTimer;
		void Awake()
		{
			// Data and requirements are created in Awake, so they exist before Start's Load and
			// before any handler uses them.
			data = new PlaytestData();
			requirements = new Requirements(ABTestSegments.LevelVersion7_NotSegmented);
			runTimer = new CaltaLia.GameTimer();
			runTimer.ResetTimer();
		}
		
		void Start()
		{
			// The panel stays shown while buttons are created and the saved selection is applied;
			// hiding it afterwards leaves timeScale at 1.
			ShowSettingsPanel();
			AddButtons();
			Load();
			HideSettingsPanel();
		}

		void Update()
		{
			if(Input.GetKeyDown(KeyCode.Space))
			{
				runTimer.ResetTimer();
				runTimer.StartTimer();
			}
		}

		void OnGUI()
		{
			// Runs on every GUI event and draws the timer centred horizontally, 20 pixels from the
			// top, at font size 60.
			GUI.skin.label.fontSize = 60;
			GUI.color = Color.white;
			
			string time = GameCommon.FormatGameTime(runTimer.GetTime(), false, 50);
			Vector2 size = GUI.skin.label.CalcSize(new GUIContent(time));
			GUI.Label(new Rect(Screen.width/2f - size.x/2, 20, size.x, size.y), time);
		}
		private void Save()
		{
			// Pretty-printed JSON of the whole data object, stored under the one key that Load
			// reads back.
			string json = JsonUtility.ToJson(data, true);
			UserPrefs.SetString("PlaytestData", json);
		}

		private void Load()
		{
			if(UserPrefs.HasKey("PlaytestData"))
			{
				string dataString = UserPrefs.GetString("PlaytestData", string.Empty);
				// FromJsonOverwrite fills the existing data object in place, so fields absent from
				// the JSON keep their current values.
				JsonUtility.FromJsonOverwrite(dataString, data);
				Debug.Log(dataString);
				PostLoad();
			}
			else
			{
				Debug.Log("Setting defaults PlayTest Data");
				// With no saved key, defaults are written and Load calls itself once; the second
				// pass finds the key and runs PostLoad.
				data.SetDefault();
				Save();
				Load();
			}
		}

		private void PostLoad()
		{
			// Reapplies the stored sphere selection and pushes that sphere's stats to the labels
			// and to the physical sphere.
			int currentlySelected = data.currentlySelected;
			sphereSelector.Select(currentlySelected);
			SetAccelerationAndTopSpeedSelectors(currentlySelected);
		}

		/// <summary>
		/// Ids run 0..count-1 with no separate start button, and the finish button gets id 1457.
		/// </summary>
		public void AddSpawnPointsButtons(int count)
		{
			RemoveChildren(spawnSelector.gameObject);
			for(int i = 0; i < count; i++)
			{
				SelectorButton button = LoadSelectorButton(i);
				button.offsetDisplayValue = 0;
				button.SetId(i);
				spawnSelector.AddButton(button);
				button.OnButtonSelected.AddListener(OnSpawnButtonSelected);
			}

			//Add finish spawn
			SelectorButton finishButton = LoadSelectorButton(count);
			finishButton.offsetDisplayValue = 0;
			finishButton.SetId(1457);
			spawnSelector.AddButton(finishButton);
			finishButton.OnButtonSelected.AddListener(OnSpawnButtonSelected);
		}

		private void RemoveChildren(GameObject target)
		{
			while(target.transform.childCount > 0)
			{
				DestroyImmediate(target.transform.GetChild(0).gameObject);
			}
		}

		private void SetAccelerationAndTopSpeedSelectors(int index)
		{
			// Stored stats are step fractions; requirements convert them to the physical values
			// shown in brackets and applied through propertySetter.
			topSpeedLabel.text = string.Format("Top Speed:\n{0} (physical: {1} )", data.spheresProps[index].topSpeed, requirements.GetPhysicalTopSpeed(data.spheresProps[index].topSpeed));
			handlingLabel.text = string.Format("Handling:\n{0} (physical: {1} )", data.spheresProps[index].handling, requirements.GetPhysicalHandling(data.spheresProps[index].handling));
			
			propertySetter.SetHandling(requirements.GetPhysicalHandling(data.spheresProps[index].handling));
			propertySetter.SetTopSpeed(requirements.GetPhysicalTopSpeed(data.spheresProps[index].topSpeed));
		}

		private void OnSphereButtonSelected(int index)
		{
			data.currentlySelected = index;
			sphereSelector.Select(index);

			// Model buttons are zero-based while the model enum values are offset by one, so the
			// button index is the enum value minus 1.
			modelSelector.Select( (int)EconomyConfig.fenlanoSpheresProgression[index].model - 1);
			SetAccelerationAndTopSpeedSelectors(index);
			Save();
			FireSphereChanged();
		}

		private void OnModelButtonSelected(int index)
		{
			modelSelector.Select(index);
			FireSphereChanged();
		}

		private void OnEnvironmentButtonSelected(int index)
		{
			environmentSelector.Select(index);
			if(OnEnvironmentSelected != null)
			{
				OnEnvironmentSelected(index);
			}
		}

		private void FireSphereChanged()
		{
			if(OnSphereModelSelected != null)
			{
				FenlanoSphereModels model = FenlanoSphereModels.Evo;
				// With no model selected (index -1), Evo is used; otherwise the button index plus
				// one is cast back to the enum. Tire, body and core levels are fixed at 5.
				if(modelSelector.GetSelectedIndex() > -1)
				{
					model = (FenlanoSphereModels)(modelSelector.GetSelectedIndex() + 1);
				}
				int tireLevel = 5;
				int bodyLevel = 5;
				int coreLevel = 5;

				OnSphereModelSelected(model, tireLevel, bodyLevel, coreLevel);
			}
		}

		private void OnTopSpeedButtonSelected(int index)
		{
			// The step index over 14 gives a fraction, so step 7 stores 0.5 for the currently
			// selected sphere, and the change is saved at once.
			data.spheresProps[data.currentlySelected].topSpeed = index / 14f;
			topSpeedSelector.Select(index);
			SetAccelerationAndTopSpeedSelectors(data.currentlySelected);
			Save();
			FireSphereChanged();
		}

		private void OnHandlongButtonSelected(int index)
		{
			data.spheresProps[data.currentlySelected].handling = index / 14f;
			handlingSelector.Select(index);
			SetAccelerationAndTopSpeedSelectors(data.currentlySelected);
			Save();
			FireSphereChanged();
		}

		private void OnLevelButtonSelected(int buttonIndex, int levelID, int levelVersion)
		{
			if(OnLevelSelected != null)
			{
				OnLevelSelected(levelID, levelVersion);
			}
			levelSelector.Select(buttonIndex);
		}

		private void OnSpawnButtonSelected(int index)
		{
			if(OnSpawnpointSelected != null)
			{
				OnSpawnpointSelected(index);
			}
		}

		private void AddButtons()
		{
			for(int i = 0; i < EconomyConfig.fenlanoSpheresProgression.Length; i++)
			{
				SelectorButton button = LoadSelectorButton(i);
				button.SetId(i);
				sphereSelector.AddButton(button);
				button.OnButtonSelected.AddListener(OnSphereButtonSelected);
			}

			// Fifteen top-speed and handling buttons, the steps 0..14 of the 0..1 stat scale; the
			// handlers store the chosen step for the current sphere and reapply the stats.
			for(int i = 0; i < 15; i++)
			{
				SelectorButton topSpeedbutton = LoadSelectorButton(i);
				topSpeedbutton.SetId(i);
				SelectorButton handlingButton = LoadSelectorButton(i);
				handlingButton.SetId(i);
				
				topSpeedbutton.OnButtonSelected.AddListener(OnTopSpeedButtonSelected);
				handlingButton.OnButtonSelected.AddListener(OnHandlongButtonSelected);

				topSpeedSelector.AddButton(topSpeedbutton);
				handlingSelector.AddButton(handlingButton);
			}

			// Probes level ids 0..99 with versions 0..19 and adds a button for each pair that has
			// its availability resource; counter gives consecutive button ids in that order.
			int counter = 0;
			for(int i = 0; i < 100; i++)
			{
				for(int ii = 0; ii < 20; ii++)
				{
					if(IsLevelAvailableForLoading(i, ii))
					{
						SelectorButtonLevel button = LoadSelectorButtonLevel(counter);
						button.offsetDisplayValue = 0;
						button.SetId(counter);
						button.SetLevelID(i);
						button.SetLevelVersion(ii);
						levelSelector.AddButton(button);
						// Level buttons report through their own event, which carries button id,
						// level id and version.
						button.OnButtonLevelSelected.AddListener(OnLevelButtonSelected);
						counter++;
					}
				}
			}

			// Six model buttons and five environment buttons, each with ids from 0.
			for(int i = 0; i < 6; i++)
			{
				SelectorButton button = LoadSelectorButton(i);
				button.SetId(i);
				modelSelector.AddButton(button);
				button.OnButtonSelected.AddListener(OnModelButtonSelected);
			}

			for(int i = 0; i < 5; i++)
			{
				SelectorButton button = LoadSelectorButton(i);
				button.SetId(i);
				environmentSelector.AddButton(button);
				button.OnButtonSelected.AddListener(OnEnvironmentButtonSelected);
			}
		}

		private void RefreshHorizontalLayouts()
		{
			// Forces an immediate layout pass on the sphere, top-speed and handling rows.
			Selector[] array = new Selector[]{sphereSelector, topSpeedSelector, handlingSelector};
			for(int i = 0; i < array.Length; i++)
			{
				HorizontalLayoutGroup layour = array[i].GetComponent<HorizontalLayoutGroup>();
				layour.CalculateLayoutInputHorizontal();
				layour.CalculateLayoutInputVertical();
				layour.SetLayoutHorizontal();
				layour.SetLayoutVertical();
			}
		}

		private bool IsLevelAvailableForLoading(int levelID, int levelVersion)
		{
			string levelResName = ResourceHandler.GetLevelResourceName(levelID, levelVersion);
			string aval = levelResName + "available";
			// A level counts as available when a resource named after the level plus "available"
			// loads from that level's resource folder.
			var loaded = Resources.Load(ResourceHandler.GetLevelResourcePath(levelID, levelVersion) + "/" + aval);
			if(loaded != null)
			{
				return true;
			}
			return false;
		}

		private SelectorButton LoadSelectorButton(int index)
		{
			var prefab =  Resources.Load("Prefabs/_Playtest/SelectorButton");
			GameObject go = Instantiate(prefab) as GameObject;
			go.name = "SelectorButton_" + index;
			return go.GetComponent<SelectorButton>();
		}

		private SelectorButtonLevel LoadSelectorButtonLevel(int index)
		{
			var prefab =  Resources.Load("Prefabs/_Playtest/SelectorButtonLevel");
			GameObject go = Instantiate(prefab) as GameObject;
			go.name = "SelectorButtonLevel_" + index;
			return go.GetComponent<SelectorButtonLevel>();
		}

		public void ShowSettingsPanel()
		{
			settingsPanel.SetActive(true);
			// A timeScale of 0 pauses time-scaled gameplay while the panel is open; hiding the
			// panel restores 1.
			Time.timeScale = 0;
		}

		public void HideSettingsPanel()
		{
			settingsPanel.SetActive(false);
			Time.timeScale = 1;
		}

		public void LoadNextScene()
		{
			// Moves to the next scene in build order and wraps to the first after the last.
			int nextSceneIndex = SceneManager.GetActiveScene().buildIndex + 1;
			if(nextSceneIndex < SceneManager.sceneCountInBuildSettings)
			{
				SceneManager.LoadScene(nextSceneIndex,  LoadSceneMode.Single);
			}
			else
			{
				SceneManager.LoadScene(0,  LoadSceneMode.Single);
			}
		}

		public void OnSoundButton()
		{
			if(OnSoundChanged != null)
			{
				OnSoundChanged();
			}
		}

		public void OnMusicButton()
		{
			if(OnMusicChanged != null)
			{
				OnMusicChanged();
			}
		}
	}
}
