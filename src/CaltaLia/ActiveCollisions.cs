using UnityEngine;
using System.Collections.Generic;
using System;

namespace CaltaLia {
	///will contain all the collision datas from the collision stream
	public class ActiveCollisions {

		private List<Collision> collisions;
		private string oldDebugOutput;
		private int collisionCount;

		public ActiveCollisions() {
			collisions = new List<Collision>();
			collisionCount = 0;
		}

		public int GetCollisionsCount() {
			return this.collisionCount;
		}

		//populates the active collision list
		public bool TryToAddCollision(Collision collision, bool forceUpdate = false) {

			//check first if it contains the ground ( prevent us from rechecking for the ground on every frame)
			for (int i = 0; i < this.collisionCount; i++) {
				if (collisions[i].collider == collision.collider) {
					// forceUpdate replaces the stored collision for a collider already present,
					// for example to refresh its contact points.
					if (forceUpdate){
						collisions[i] = collision;
						return true;
					}

					return false;
				}
			}


			collisions.Add(collision);
			this.collisionCount = collisions.Count;

			return true;
		}


		//remove a selected collision
		public bool TryToRemoveCollision(Collision collision) {
			for (int i = 0; i < this.collisionCount; i++) {
				if (collisions[i].collider == collision.collider) {
					collisions.Remove(collisions[i]);
					this.collisionCount = collisions.Count;
					return true;
				}
			}

			return false;
		}


		//remove a selected collision
		public bool TryToRemoveCollisionCollider(Collider collider) {
			for (int i = 0; i < this.collisionCount; i++) {
				if (collisions[i].collider == collider) {
					collisions.Remove(collisions[i]);
					this.collisionCount = collisions.Count;
					return true;
				}
			}

			return false;
		}

		public List<Collision> GetCollisions() {
			return collisions;
		}

		//return filtered collisions list as object's Layer Mask
		public void GetCollisionsWithLayerMask(LayerMask layerMask, List<Collision> collisionHolder) {

			collisionHolder.Clear(); //clear list first

			for (int i = 0; i < collisionCount; i++) {

				if (collisions[i] != null) {
					// Entries can point to destroyed objects; any failure while checking one is
					// skipped.
					try {
						if (collisions[i].gameObject != null && collisions[i].gameObject.IsInLayerMask_(layerMask))
							collisionHolder.Add(collisions[i]);
					}
                    catch (Exception) {
							
					}
				}

			}
		}

		public void RemoveAllCollisions() {
			this.collisions.Clear();
			this.collisionCount = 0;
		}

		//return true if it has a collision wtih this tag
		public bool HasCollisionWithTag(string tag) {
			for (int i = 0; i < collisionCount; i++) {

				if (collisions[i] != null) {
					try {
						if (collisions[i].gameObject != null && collisions[i].gameObject.CompareTag(tag))
							return true;
					}
					catch (Exception) {
							
					}
				}

			}

			return false;
		}

		//debug function
		public void DebugLogContacts() {
			string debugOutput = string.Empty;

			if (collisions.Count == 0)
				debugOutput = "[NONE]";

            foreach (Collision coll in collisions) {

				if (coll != null && coll.gameObject != null) {
					debugOutput += "[" + coll.gameObject.name + "]" + "     ";      //buffer spaces
    			}

            }

			if (oldDebugOutput != debugOutput)
				Debug.Log(debugOutput + "at frame:" + Time.frameCount);

            oldDebugOutput = debugOutput;

		}


	}
}
