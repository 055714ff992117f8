/*
 * Each physics step while magnetForce is positive, pulls the sphere toward the ground it touches.
 * Ground contacts come from the PhysicalSphere's ActiveCollisions, and each contact point adds a
 * force toward itself and is remembered. When no contacts remain, a ray is cast toward each
 * remembered point. Where a ray hits ground within raycastRange, the sphere is pulled against that
 * surface normal.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenlano {
    public class MagnetPowerup : PowerupBehaviour
    {
        public float magnetForce = 100f;
        public float raycastRange = 0.75f;
        private Rigidbody rigidBody;
        private PhysicalSphere physicalSphereBehaviour;

        List<Vector3> previousInversedSurfaceNormals;
        /// <summary>
        /// Contact points from the last step that had ground contacts. The list is replaced
        /// whenever contacts exist and kept while there are none.
        /// </summary>
        List<Vector3> previousHitPoints;

        /// <summary>
        /// Reused every step; GetCollisionsWithLayerMask clears it before filling it.
        /// </summary>
        private List<Collision> cachedCollisions = new List<Collision>();


        public void Awake()
        {
            // Both components are looked up on this GameObject. The base class's RequireComponent
            // adds the PhysicalSphere.
            rigidBody = GetComponent<Rigidbody>();
            physicalSphereBehaviour = GetComponent<PhysicalSphere>();
        }

        protected override void OnActivate()
        {
        }

        protected override void OnDeactivate()
        {
        }

        void FixedUpdate()
        {
            // A zero or negative force turns the pull off entirely.
            if (magnetForce > 0f)
            {
                Magnet();
            }
        }

        void Magnet()
        {
            CaltaLia.ActiveCollisions collisions = physicalSphereBehaviour.activeCollisions;

            //Collision information
            collisions.GetCollisionsWithLayerMask(Layers.Ground, cachedCollisions);

            if (cachedCollisions.Count > 0)
            {
                // A new list is made on each step with contacts, so only the latest contact points
                // are kept.
                previousHitPoints = new List<Vector3>();

                // Update forces
                foreach (Collision col in cachedCollisions)
                {
                    foreach (ContactPoint contact in col.contacts)
                    {
                        float velocityStabilityFactor = 1f; // velocity after which we are want increasing to start

                        // Points from the sphere's centre to the contact, so the pull goes into
                        // the touched surface.
                        Vector3 normalToFlipMagnetic = (contact.point - rigidBody.transform.position).normalized; // normal
                        Vector3 rawForce = normalToFlipMagnetic * magnetForce; // the correct gravity vector
                        previousHitPoints.Add(contact.point);

                        // add increaseing velocity only during low game speed
                        if (rigidBody.velocity.sqrMagnitude > velocityStabilityFactor)
                        {
                            // Above a squared speed of 1, the part of the force along the velocity
                            // is removed, so the pull neither speeds the sphere up nor brakes it.
                            // For example, a force of (0,-100,0) with velocity (10,0,0) stays
                            // (0,-100,0), but with velocity (0,-5,0) it becomes zero.
                            Vector3 uLenghForce = Vector3.Project(rawForce, rigidBody.velocity);
                            Vector3 vLenghForce = rawForce - uLenghForce;
                            rigidBody.AddForce(vLenghForce);
                        }
                        else
                        {
                            // At low speed the full pull is applied.
                            rigidBody.AddForce(normalToFlipMagnetic * magnetForce);
                        }

                        Debug.DrawRay(rigidBody.transform.position, normalToFlipMagnetic * raycastRange, Color.magenta);
                    }
                }
            }
            else
            {
                //check if still able to use ray cast stored normals
                if (previousHitPoints != null)
                {
                    foreach (Vector3 prevSurfaceHit in previousHitPoints)
                    {
                        // Casts from the centre toward each remembered point. The hit normal, not
                        // the old direction, sets the pull.
                        Ray ray = new Ray(rigidBody.transform.position,
                            (prevSurfaceHit - rigidBody.transform.position).normalized);

                        RaycastHit hit;
                        bool hitSurface = Physics.Raycast(ray, out hit, raycastRange, Layers.Ground);

                        Debug.DrawRay(rigidBody.transform.position, -hit.normal * raycastRange, Color.green);

                        if (hitSurface)
                        {
                            // A point with no ground within raycastRange adds nothing, and the
                            // list is kept for the next step.
                            Vector3 normalToFlipMagnetic = -hit.normal;
                            Vector3 rawForce = normalToFlipMagnetic * magnetForce; // the correct gravity vector
                            // Unlike the contact path, this removes the velocity-aligned part at
                            // any speed.
                            Vector3 uLenghForce = Vector3.Project(rawForce, rigidBody.velocity);
                            Vector3 vLenghForce = rawForce - uLenghForce;
                            rigidBody.AddForce(vLenghForce);
                        }
                    }
                }
            }
        }
    }
}
