/*
 * Keeps one state object per concrete type and switches between them, calling Exit on the old
 * state and Enter on the new one. Every switch goes through InternalChangeState, which also
 * records the state just left as the previous state. Update forwards only to the current state. A
 * type must be added with AddState before ChangeState or SetNextState can use it; otherwise
 * GetStateForClass throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class StateMachine
{
    private Dictionary<Type, IState> states;
    private IState _currentState;
    private IState _previousState;
    private IState _nextState;

    public StateMachine()
    {
        states = new Dictionary<Type, IState>();

        _currentState = null;
        _previousState = null;
        _nextState = null;
    }

    public IState PreviousState { get { return _previousState; } }
    public IState CurrentState { get { return _currentState; } }
    public IState NextState { get { return _nextState; } }

    public void AddState(IState state)
    {
        Type classType = state.GetType();
        if (classType != null)
        {
            // States are keyed by runtime type, so adding a second instance of the same class
            // replaces the first.
            states[classType] = state;
        }  
    }

    public void RemoveState(IState state)
    {
        Type classType = state.GetType();
        // The dictionary indexer throws if this type was never added.
        if (classType != null && states[classType] == state)
        {
            states.Remove(classType);
        }
    }

    public void SetNextState(Type type)
    {
        // Only stores the target; nothing changes until GoToNextState is called.
        _nextState = GetStateForClass(type);
    }

    public void Update()
    {
        if (_currentState != null)
        {
            _currentState.Update();
        }
    }

    // Change the state using its type, means on what was added on it
    public void ChangeState(Type type, bool dontCheckForSameState = false)
    {
        if (dontCheckForSameState)
        {
            // Ignore the same state check, and forcibly change it
            InternalChangeState(GetStateForClass(type));
        }
        else
        {
            if (CurrentState != null)
            {
                if (CurrentState.GetType() != type)
                {
                    // The lookup runs before InternalChangeState, so an unregistered type throws
                    // without exiting the current state.
                    InternalChangeState(GetStateForClass(type));
                }
                else
                {
                    throw new System.Exception("Can't change state, already in the " + GetStateForClass(type) + "state!" +
                        "If this was intended, you can force the state change by calling ChangeState with true for dontCheckForSameState parameter");
                }
            }
            else
            {
                InternalChangeState(GetStateForClass(type));
            }
        }
    }

    // Change the state using the state instance, mainly to be used with dynamic states
    public void ChangeStateToInstance(IState state)
    {
        AddState(state);
        // Registers the instance first, replacing any state of its class, and skips the same-state
        // check.
        InternalChangeState(state);
    }

    public void GoToPreviousState()
    {
        if (_previousState != null)
        {
            // Previous becomes the state just left, so two calls swap back and forth: from A to B,
            // then back to A with B as previous.
            InternalChangeState(_previousState);
        }
    }

    public void GoToNextState()
    {
        if (_nextState != null)
        {
            // The next state is not cleared, so calling again while already in it exits and
            // re-enters the same instance.
            InternalChangeState(_nextState);
        }
    }

    private void InternalChangeState(IState state)
    {
        if (_currentState != null)
        {
            _currentState.Exit();
        }

        _previousState = _currentState;
        _currentState = state;

        if (_currentState != null)
        {
            _currentState.Enter();
        }
    }

    private IState GetStateForClass(Type type)
    {
        if (states.ContainsKey(type))
        {
            return states[type];
        }
        else
        {
            throw new System.SystemException("State not found on the State Machine!");
        }
    }
}
