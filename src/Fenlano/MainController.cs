/*
 * Builds the game's state machine on start and registers loading, menu and game states that all
 * share one SharedData object. It then enters the loading state and advances the current state
 * every frame.
 */
using UnityEngine;

namespace Fenlano {
    using CaltaLia;

    public class MainController : MonoBehaviour {
        private StateMachine stateMachine;

        void Start() {
            this.stateMachine = new StateMachine();
            SharedData dataObj = new SharedData();
            
            this.stateMachine.AddState(new StateLoading(this.stateMachine, dataObj));
            this.stateMachine.AddState(new StateMenu(this.stateMachine, dataObj));
            this.stateMachine.AddState(new StateGame(this.stateMachine, dataObj));

            this.stateMachine.ChangeState(typeof(StateLoading), false);
        }

        void Update() {
            this.stateMachine.Update();
        }
    }
}
