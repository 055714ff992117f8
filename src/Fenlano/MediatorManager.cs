/*
 * Keeps a registry of mediator objects that can be added, removed and looked up by type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenlano
{
	public class MediatorManager
	{
        List<BaseMediator> mediatorList;

        #region init
        public MediatorManager ()
		{
            mediatorList = new List<BaseMediator>();
        }
        #endregion

        public void RegisterMediator(BaseMediator mediator)
        {
            mediatorList.Add(mediator);
        }

        public void DeregisterMediator(BaseMediator mediator)
        {
            mediatorList.Remove(mediator);
        }

        public BaseMediator FindMediatorWithType(System.Type mediatorType)
        {
            for (int i = 0; i < mediatorList.Count; i++)
            {
                // Matches the exact runtime type only, so a subclass is not found by its base
                // type; the first registered match wins and null means none.
                if (mediatorType == mediatorList[i].GetType())
                {
                    return mediatorList[i];
                }
            }
            return null;
        }
    }
}
