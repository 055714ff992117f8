/*
 * Builds and switches a sphere's visual hierarchy. Init must run first: the subclass sets the name
 * and model, then the heading, tilt and spin containers are nested in that order, so spin inherits
 * tilt and tilt inherits heading. SetLevels loads tire, body and core prefabs by model, part type
 * and level, putting the tire under spin and the body and core under tilt. Ghost views load a
 * second, ghost set and show one set at a time. SetMode re-parents and resets every part, so it
 * needs loaded parts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CaltaLia;

namespace Fenlano
{
	public abstract class VisualSphereView : MonoBehaviour
	{
		public GameObject tirePart;
		public GameObject bodyPart;
		public GameObject corePart;

		public GameObject tirePartGhost;
		public GameObject bodyPartGhost;
		public GameObject corePartGhost;
		/// <summary>
		/// The name is the prefab and instance name, and the path is relative to Prefabs/_Spheres.
		/// </summary>
		protected struct PartDetailsVO
		{
			public string path;
			public string name;

			public PartDetailsVO(string name, string path)
			{
				this.name = name;
				this.path = path;
			}
		}

		public GameObject tiltContainer;
		public GameObject headingContainer;
		public GameObject spinContainer;


		protected string sphereName;//NOTE: This is because enums cannot have spaces
		protected FenlanoSphereModels sphereModel;

		private bool isGhost;
		private Camera mainUICamera;
		private RectTransform upgradeCorePositionOnScreen;

		private List<Material> sphereMaterials;
		private List<float> sharedMaterialsMinAlpha;
		private bool initiatedMaterials;


		public void Init(bool isGhost = false, string playerName = "")
		{
			this.isGhost = isGhost;
			SetSphereName();
			// A ghost Hornet, for example, is named "Ghost Hornet".
			name = (isGhost ? "Ghost " : string.Empty) + sphereName;

			CreateContainers();
			AddSphereShadowCaster();
			AddPlayerNameDisplay(playerName);
		}

		protected abstract void SetSphereName();
		public abstract Type GetGameControllerType();


		void AddSphereShadowCaster()
		{
			GameObject shadowCaster = ResourceHandler.LoadSpherePart("SphereShadowCaster", "SphereShadowCaster");
			shadowCaster.transform.parent = transform;
		}

		void AddPlayerNameDisplay(string playerName)
		{
			// The name tag is added only for a non-empty player name, so the default argument adds
			// none.
			if(playerName != string.Empty)
			{
				GameObject nameDisplay = ResourceHandler.LoadSpherePart("SpherePlayerNameDisplay", "SpherePlayerNameDisplay");
				PlayerNameSphereDisplay nameSphereDisplay = nameDisplay.GetComponent<PlayerNameSphereDisplay>();
				// Setting a component's name renames its GameObject, so the tag object takes the
				// player's name.
				nameSphereDisplay.name = playerName;

				nameDisplay.transform.parent = transform;
			}
		}


		void CreateContainers()
		{
			headingContainer = new GameObject();
			headingContainer.name = "heading";
			headingContainer.transform.parent = transform;

			tiltContainer = new GameObject();
			tiltContainer.name = "tilt";
			tiltContainer.transform.parent = headingContainer.transform;

			spinContainer = new GameObject();
			spinContainer.name = "spin";
			spinContainer.transform.parent = tiltContainer.transform;
		}

		/// <summary>
		/// Call after Init, since parts go under the containers. Each call replaces the parts while
		/// keeping their current local pose, as SetPart describes.
		/// </summary>
		public virtual void SetLevels(int tireLevel, int bodyLevel, int coreLevel)
		{
			SetPart(ref tirePart, LoadPartResource(GetTirePathDetails(tireLevel, false)), spinContainer.transform);
			SetPart(ref bodyPart, LoadPartResource(GetBodyPathDetails(bodyLevel, false)), tiltContainer.transform);
			SetPart(ref corePart, LoadPartResource(GetCorePathDetails(coreLevel, false)), tiltContainer.transform);

			if (isGhost)
			{
				SetPart(ref tirePartGhost, LoadPartResource(GetTirePathDetails(tireLevel, true)), spinContainer.transform);
				SetPart(ref bodyPartGhost, LoadPartResource(GetBodyPathDetails(bodyLevel, true)), tiltContainer.transform);
				SetPart(ref corePartGhost, LoadPartResource(GetCorePathDetails(coreLevel, true)), tiltContainer.transform);

				// Reapplies which set is active, so freshly loaded parts follow the current
				// transparency instead of all staying active.
				UpdateTransparency();
			}
		}

		/// <summary>
		/// A replacement takes on the old part's local transform and layer, then the old part is
		/// destroyed. The first part of a slot starts at identity on the FenlanoSphere layer.
		/// </summary>
		private void SetPart(ref GameObject part, GameObject newPart, Transform parent)
		{
			// Parenting first makes the copied local values relative to the new parent.
			newPart.transform.SetParent(parent);

			if (part != null)
			{
				newPart.transform.localPosition = part.transform.localPosition;
				newPart.transform.localRotation = part.transform.localRotation;
				newPart.transform.localScale = part.transform.localScale;

				newPart.layer = part.layer;

				// Destroy is deferred to the end of the frame, so the old part lingers until then.
				Destroy(part);
			}
			else
			{
				newPart.transform.localPosition = Vector3.zero;
				newPart.transform.localRotation = Quaternion.identity;
				newPart.transform.localScale = Vector3.one;

				newPart.layer = Layers.FenlanoSphere;
			}

			part = newPart;
		}
		
		/// <summary>
		/// Read only: setting it changes nothing and logs a warning.
		/// </summary>
		public bool IsGhost
		{
			get { return isGhost; }
			set { Debug.LogWarning("Visual Sphere Is Ghost is Readonly!"); }
		}

		/// <summary>
		/// Every mode first restores the default parenting and resets transforms. Only GAME also
		/// moves the whole hierarchy to the FenlanoSphere layer at unit scale.
		/// </summary>
		public virtual void SetMode(VisualSphereMode mode)
		{
			ResetParenting();
			ResetTransforms();

			switch (mode)
			{
				case VisualSphereMode.GAME:
					gameObject.ChangeLayerInChildren_(Layers.FenlanoSphere);
					gameObject.transform.localScale = Vector3.one;
					break;
			}
		}

		/// <summary>
		/// Restores the hierarchy that SetLevels builds: tires under spin, and bodies and cores
		/// under tilt.
		/// </summary>
		private void ResetParenting()
		{
			tirePart.transform.SetParent(spinContainer.transform);
			bodyPart.transform.SetParent(tiltContainer.transform);
			corePart.transform.SetParent(tiltContainer.transform);

			if (isGhost)
			{
				tirePartGhost.transform.SetParent(spinContainer.transform);
				bodyPartGhost.transform.SetParent(tiltContainer.transform);
				corePartGhost.transform.SetParent(tiltContainer.transform);
			}
		}

		/// <summary>
		/// Calls Reset_ on the root, on every loaded part and on the three containers, with ghost
		/// parts included only for ghost views.
		/// </summary>
		private void ResetTransforms()
		{
			transform.Reset_();

			corePart.transform.Reset_();
			bodyPart.transform.Reset_();
			tirePart.transform.Reset_();

			if (isGhost)
			{
				corePartGhost.transform.Reset_();
				bodyPartGhost.transform.Reset_();
				tirePartGhost.transform.Reset_();
			}

			headingContainer.transform.Reset_();
			tiltContainer.transform.Reset_();
			spinContainer.transform.Reset_();
		}

		protected virtual PartDetailsVO GetTirePathDetails(int level, bool isGhost)
		{
			return GetNameAndPathForPart("Tire", level, isGhost);
		}

		protected virtual PartDetailsVO GetBodyPathDetails(int level, bool isGhost)
		{
			return GetNameAndPathForPart("Body", level, isGhost);
		}

		protected virtual PartDetailsVO GetCorePathDetails(int level, bool isGhost)
		{
			return GetNameAndPathForPart("Core", level, isGhost);
		}

		/// <summary>
		/// For a Hornet tire at level 2, the name is Hornet_Tire_2 and the path is
		/// Hornet/Hornet_Tire_2, or Hornet Ghost/Hornet_Tire_2 for the ghost set. The model enum's
		/// name is used, not sphereName.
		/// </summary>
		protected virtual PartDetailsVO GetNameAndPathForPart(string partType, int level, bool isGhost)
		{
			string name = sphereModel.ToString() + "_" + partType + "_" + level;
			string path = sphereModel.ToString() + (isGhost ? " Ghost" : string.Empty) + "/" + name;
			return new PartDetailsVO(name, path);
		}

		protected virtual GameObject LoadPartResource(PartDetailsVO partDetails)
		{
			return ResourceHandler.LoadSpherePart(partDetails.name, partDetails.path);
		}

		/// <summary>
		/// Starts true, so a new ghost view shows its ghost parts until the player is 3 or more
		/// units away.
		/// </summary>
		private bool isTransparent = true;


		public void SetTransparrent(float sqrDistanceFromPlayer)
		{
			// Compares squared distances, so the threshold is 3 units: 2.5 units (6.25) is
			// transparent and 4 units (16) is not.
			bool shouldBeTransparent = sqrDistanceFromPlayer < 3 * 3;

			// Returns before touching any part when nothing changes, so the per-frame call from
			// the game controller usually does no work.
			if (!isGhost || isTransparent == shouldBeTransparent)
				return;

			isTransparent = shouldBeTransparent;

			UpdateTransparency();
		}

		/// <summary>
		/// Only ghost views swap sets: when transparent, the ghost parts show and the normal ones
		/// hide, and the reverse otherwise.
		/// </summary>
		private void UpdateTransparency()
		{
			if (isGhost)
			{
				tirePart.SetActive(!isTransparent);
				bodyPart.SetActive(!isTransparent);
				corePart.SetActive(!isTransparent);

				tirePartGhost.SetActive(isTransparent);
				bodyPartGhost.SetActive(isTransparent);
				corePartGhost.SetActive(isTransparent);
			}
		}

		private void oldInitMaterialsForGost()
		{
			if (!isGhost)
				return;

			sphereMaterials = new List<Material>();
			sharedMaterialsMinAlpha = new List<float>();

			int childrenCount = transform.childCount;

			for (int i = 0; i < childrenCount; i++)
			{
				GameObject visual = transform.GetChild(i).gameObject;
				if (visual.name == "SphereShadowCaster")
					continue;

				MeshRenderer[] renderers = visual.GetComponentsInChildren<MeshRenderer>();
				for (int j = 0; j < renderers.Length; j++)
				{
					Material[] materials = renderers[j].materials;
					for (int k = 0; k < materials.Length; k++)
					{
						sphereMaterials.Add(materials[k]);
						sharedMaterialsMinAlpha.Add(materials[k].GetFloat("_Alpha"));
					}
				}
			}

			initiatedMaterials = true;
		}

		public void OldSetTransparrent(float sqrDistanceFromPlayer)
		{
			bool shouldBeTransparent = sqrDistanceFromPlayer > 3;
			if (!isGhost || !initiatedMaterials || isTransparent == shouldBeTransparent)
				return;

			isTransparent = shouldBeTransparent;

			for (int i = 0; i < sphereMaterials.Count; i++)
			{
				sphereMaterials[i].SetFloat("_Alpha", shouldBeTransparent ? sharedMaterialsMinAlpha[i] : 1);
			}
		}
	}
}
