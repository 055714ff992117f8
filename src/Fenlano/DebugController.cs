/*
 * Builds at Awake a state machine holding a loading state, which takes the inspector's sphere
 * model, part levels and optional custom view, and the playtest game state. It starts in loading
 * and ticks the machine each frame, copying the current state's name into currentState.
 */
using UnityEngine;

namespace Fenlano
{
    public class DebugController : MonoBehaviour
    {
        private IGameplay gameplay;
        private ILevel level;
        private StateMachine stateMachine;

        [Space(10)]
        public VisualSphereView customSphereView = null;

        [Space(10)]
        public string currentState = string.Empty;

        [Space(10)]
        public FenlanoSphereModels debugModel = FenlanoSphereModels.Fireball;
        public int debugTireLevel = 5;
        public int debugBodyLevel = 5;
        public int debugCoreLevel = 5;

        /// <summary>
        /// StateDebugGame reads environment and debugModel from here while it runs and writes new
        /// UI choices back.
        /// </summary>
        [Space(10)]
        public int environment = 1;

        private SharedData shared;

        private void Awake()
        {
            stateMachine = new StateMachine();
            shared = new SharedData();

            stateMachine.AddState(new StateDebugLoading(stateMachine, shared, debugModel, debugTireLevel, debugBodyLevel, debugCoreLevel, customSphereView));
            stateMachine.AddState(new StateDebugGame(stateMachine, shared, this));

            stateMachine.ChangeState(typeof(StateDebugLoading), false);
        }

        private void Update()
        {
            stateMachine.Update();
            currentState = stateMachine.CurrentState.ToString();
        }
    }
}
