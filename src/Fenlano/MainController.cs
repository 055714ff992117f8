using UnityEngine;

namespace Fenlano {
    using CaltaLia;

    /// <summary>
    /// Entry point: registers the three states on one shared data object and starts in loading.
    /// </summary>
    public class MainController : MonoBehaviour {
        private StateMachine stateMachine;

        void Start() {
            this.stateMachine = new StateMachine();
            SharedData dataObj = new SharedData();
            
            this.stateMachine.AddState(new StateLoading(this.stateMachine, dataObj));
            this.stateMachine.AddState(new StateMenu(this.stateMachine, dataObj));
            this.stateMachine.AddState(new StateGame(this.stateMachine, dataObj));

            // The debug menu of the scene, where there is one, reads the states and shared data.
            DebugControls debugControls = FindObjectOfType<DebugControls>();
            if (debugControls != null) {
                debugControls.stateMachine = this.stateMachine;
                debugControls.shared = dataObj;
            }

            this.stateMachine.ChangeState(typeof(StateLoading), false);
        }

        void Update() {
            // All state updates are driven from this single Unity Update.
            this.stateMachine.Update();
        }
    }
}
