using System;
using UnityEngine;

namespace Fenlano
{
    /// <summary>
    /// Base for timed powerups. Init must be called before Start runs, and the component removes
    /// itself after duration seconds.
    /// </summary>
    [RequireComponent(typeof(PhysicalSphere))]
    public class PowerupBehaviour : MonoBehaviour
    {
        //this will force the init before accessing the rigidbody component
        //make sure this component is in the same Game Object with the Spherical Rigidbody

        public float duration;
        public float remainingTime;

        protected bool inited = false;

        public void Init(float duration)
        {
            this.duration = duration;
            this.remainingTime = this.duration;
            this.inited = true;
        }

        ///all the virtual methods are polymorphed to the powerups

        virtual public void Start()
        {
            if (this.inited == false)
            {
                // Add the component and call Init in the same frame, before its Start runs.
                throw new Exception("Please call Init first");
            }
            OnActivate();
        }

        virtual public void Update()
        {
            remainingTime -= Time.deltaTime;
            if (remainingTime < 0)
            {
                OnDeactivate();
                // Removes only this component, after OnDeactivate has restored any changed state.
                Destroy(this); //Destroys the component not the game object
            }
        }

        virtual protected void OnActivate()
        {
            // Subclasses must override both hooks; the base versions throw.
            throw new InvalidOperationException();
        }

        virtual protected void OnDeactivate()
        {
            throw new InvalidOperationException();
        }
    }
}
