/// <summary>
/// A state of StateMachine: Enter when it becomes current, Update every frame while current,
/// Exit when another state replaces it.
/// </summary>
public interface IState
{
    void Enter();
    void Exit();
    void Update();
}
