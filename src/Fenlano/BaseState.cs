/*
 * Base state holding the state machine and shared data; Enter, Exit and Update do nothing unless a
 * subclass overrides them.
 */
namespace Fenlano
{
	public class BaseState : IState
	{
		protected StateMachine stateMachine;
		protected SharedData shared;

		public BaseState(StateMachine stateMachine, SharedData shared)
		{
			this.stateMachine = stateMachine;
			this.shared = shared;
		}

		public virtual void Enter()
		{
		}

		public virtual void Exit()
		{
		}

		public virtual void Update()
		{
		}
	}
}
