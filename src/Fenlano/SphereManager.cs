/*
 * Creates and holds hidden visual objects for the user's spheres, one list entry per sphere slot,
 * and builds standalone ghost spheres that carry a name and a game controller. Init builds the
 * list in slot order with null for empty slots. AddSphereView fills a slot later, callers fetch
 * views by index, and ReturnSphere hides them again. Each sphere object is a new GameObject given
 * the component type named by its model's details.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

namespace Fenlano
{
	public class SphereManager
	{
		#region update when you add new stuff
		List<VisualSphereView> userInstantiatedSphereViews;
		#endregion

        #region init test
        public void DebugInit(FenlanoSphereModels model)
        {
            // Sets up a single sphere of the given model with fixed visual info, through the same
            // Init path as real data.
            List<FenlanoSphereData> newAcquiredSpheres = new List<FenlanoSphereData>();

            Requirements requirementsParameterUnused = new Requirements(ABTestSegments.LevelVersion7_NotSegmented);

            FenlanoSphereData acquiredSphere = new FenlanoSphereData();
            acquiredSphere.Init(0, model, 1f, 1f);
            newAcquiredSpheres.Add(acquiredSphere);            

            SlotInfoVO[] slotInfo = new SlotInfoVO[]
            {
                new SlotInfoVO(
                    "DebugSphere",
                    acquiredSphere,
                    new FenlanoSphereVisualInfo(5, 5, 5),
                    null)
            };

            Init(newAcquiredSpheres, slotInfo);

        }
        #endregion

        #region general

        // assumes the list has the same number of entries as UserAcquiredSpheres
        public VisualSphereView GetViewByIndex(int i)
        {
            return userInstantiatedSphereViews[i];
        }

        public void AddSphereView(FenlanoSphereData acquiredSphere, SlotInfoVO slotInfo)
        {
            VisualSphereView sphereView = CreateVisualSphere(
                acquiredSphere.model,
                slotInfo.visualInfo.tireLevel, slotInfo.visualInfo.bodyLevel, slotInfo.visualInfo.coreLevel);

            sphereView.gameObject.SetActive(false);

            // The list indexer replaces an existing entry and does not grow the list, so slotIndex
            // must already be inside the range built by Init.
            userInstantiatedSphereViews[acquiredSphere.slotIndex] = sphereView;
        }

        public void Init(List<FenlanoSphereData> userSpheres, SlotInfoVO[] slots)
        {
            // Rebuilding replaces the previous list; views it held are not destroyed here.
            userInstantiatedSphereViews = new List<VisualSphereView>();

            for (int i = 0; i < userSpheres.Count; i++) {
                if (userSpheres[i] != null) {
                    // slots is read at the same index as userSpheres, so it needs at least as many
                    // entries; entry i of the list always matches sphere i.
                    VisualSphereView view = CreateVisualSphere(
                        userSpheres[i].model,
                        slots [i].visualInfo.tireLevel, slots [i].visualInfo.bodyLevel, slots[i].visualInfo.coreLevel);
                    // start off by default hidden
                    view.gameObject.SetActive (false);
                    userInstantiatedSphereViews.Add (view);
                } else {
                    userInstantiatedSphereViews.Add (null);
                }                
            }
        }

        private VisualSphereView CreateVisualSphere(FenlanoSphereModels model, int tireLevel, int bodyLevel, int coreLevel)
        {
            FenlanoSphereDetails sphereDetails = FenlanoSphereDetails.GetDetails(model);
            
            GameObject sphereObject = new GameObject("SphereView " + sphereDetails.name);
            // The as cast gives a view only if the details' component type derives from
            // VisualSphereView.
            VisualSphereView sphereViewController = sphereObject.AddComponent(sphereDetails.viewType) as VisualSphereView;
            sphereViewController.Init(false, string.Empty);
            sphereViewController.SetLevels(tireLevel, bodyLevel, coreLevel);

            return sphereViewController;
        }

        /// <summary>
        /// Unlike slot views, a ghost is initialised with the true flag and a player name. It also
        /// gets the game controller type the view reports, linked back to the view. It is not added
        /// to the list, so the caller owns it.
        /// </summary>
        public static VisualSphereGameController CreateGhostSphere(FenlanoSphereModels model, int tireLevel, int bodyLevel, int coreLevel, string playerName = "")
        {
            FenlanoSphereDetails sphereDetails = FenlanoSphereDetails.GetDetails(model);

            GameObject sphereObject = new GameObject("GhostSphere " + sphereDetails.name);
            VisualSphereView sphereViewController = sphereObject.AddComponent(sphereDetails.viewType) as VisualSphereView;
            sphereViewController.Init(true, playerName);
            sphereViewController.SetLevels(tireLevel, bodyLevel, coreLevel);

            VisualSphereGameController gameController = sphereObject.AddComponent(sphereViewController.GetGameControllerType()) as VisualSphereGameController;
            gameController.SetView(sphereViewController);

            return gameController;
        }

        public void ReturnSphere(VisualSphereView sphereView)
        {
            sphereView.gameObject.SetActive(false);
        }
        #endregion
    }
}
