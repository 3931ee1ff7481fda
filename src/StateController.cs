/*
 * Runs a named-state machine for subclasses: they register states with optional start, update and
 * end actions and switch between them with NextState. Each frame Update calls the pre-update
 * action, then the current state's update action, then the post-update action. No state action
 * runs until NextState is first called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StateController : MonoBehaviour
{
    private State CurrentState;
    /// <summary>
    /// Each slot holds one action; adding another replaces the previous one rather than chaining
    /// them.
    /// </summary>
    private Action PreUpdateAction; //These will run once per frame from the StateController
    private Action PostUpdateAction;

    [HideInInspector]
    public string CurrentStateName = string.Empty;

    private List<State> StateList = new List<State>();

    private class State
    {
        public string Name;
        public Action StartAction;
        public Action UpdateAction;
        public Action EndAction;

        public State(string name, Action startAction, Action updateAction, Action endAction)
        {
            Name = name;
            StartAction = startAction;
            UpdateAction = updateAction;
            EndAction = endAction;
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (PreUpdateAction != null)
        {
            PreUpdateAction();
        }

        if (CurrentState != null && CurrentState.UpdateAction != null)
        {
            CurrentState.UpdateAction();
        }

        if (PostUpdateAction != null)
        {
            PostUpdateAction();
        }
    }

    protected void AddState(string name, Action startAction = null, Action updateAction = null, Action endAction = null)
    {
        State newState = new State(name, startAction, updateAction, endAction);
        StateList.Add(newState);
    }

    protected void AddPreUpdateAction(Action preUpdateAction)
    {
        PreUpdateAction = preUpdateAction;
    }

    protected void AddPostUpdateAction(Action postUpdateAction)
    {
        PostUpdateAction = postUpdateAction;
    }

    protected void NextState(string name)
    {
        // Names are compared exactly; with duplicate names the first registered state is used.
        var state = StateList.Find(e => e.Name.Equals(name));
        if (state != null)
        {
            // The old state's end action runs before the switch and the new state's start action
            // after it; choosing the current state again runs its end action and then its start
            // action.
            if (CurrentState != null && CurrentState.EndAction != null)
            {
                CurrentState.EndAction();
            }
            CurrentState = state;
            CurrentStateName = name;
            if (CurrentState.StartAction != null)
            {
                CurrentState.StartAction();
            }
        }
        else
        {
            // An unknown name leaves the current state unchanged.
            Debug.LogError("Tried to set a state that doesn't exist: " + name);
        }
    }

}
