/*
 * Ties a mediator's lifetime to a MediatorManager: construction registers it, and DestroyMediator
 * runs the subclass hook, deregisters it, then destroys the object.
 */
using UnityEngine;

namespace Fenlano
{
	public class BaseMediator : Object
	{
		protected MediatorManager manager;

		public BaseMediator(MediatorManager manager)
		{
			this.manager = manager;
			manager.RegisterMediator(this);
		}

		public void DestroyMediator()
		{
            OnDestroyMediator();
			manager.DeregisterMediator(this);
			Destroy(this);
		}

        protected virtual void OnDestroyMediator()
        {

        }
	}
}
