/*
 * Runs a stack-based game state machine over the GameState components found among this object's
 * children. Init must run first: it fills the state list and the history, deactivates every state
 * and enters the initial one. A state change looks the target up by type. A coroutine then checks
 * that the current state is listed among the target's valid previous states, pushes the current
 * state onto the history, loads the target, hides the old state, activates the new one and raises
 * OnStateChanged. Callers follow completion and errors through the Future they pass in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.BrateVex.Scripts.Infra;
using UnityEngine;

public sealed class GameStateMachine : SingletonMonoBehaviour<GameStateMachine> {
    private GameState[] _availableGameStates;
    /// <summary>
    /// Pushed before each load, so it can hold null on the first change and the same state after a
    /// restart; popped only when loading fails.
    /// </summary>
    private Stack<GameState> _previousStates;

    public GameState InitialState;
    public GameState CurrentState;

    public System.Action OnStateChanged;

    public void Init(Future setInitialStateFuture) {
        _previousStates = new Stack<GameState>();

        if (InitialState == null) {
            Debug.LogError("[GameStateMachine] Initial State is NULL!!!");
            return;
        }

        //Get the possible game states. 
        _availableGameStates = GetComponentsInChildren<GameState>();

        //Deactivate GameStates. 
        for (int i = 0; i < _availableGameStates.Length; i++) {
            _availableGameStates[i].gameObject.SetActive(false);
        }

        //Change first state. 
        ChangeState(InitialState.GetType(), setInitialStateFuture);
    }

    public GameState PreviousState() {
        if (_previousStates.Count == 0) {
            return null;
        }

        // May return null, because the first transition pushes the empty current state.
        return _previousStates.Peek();
    }

    public void RestartState(Future changeStateFuture = null, bool fadeScreen = false) {
        ChangeState(CurrentState.GetType(), changeStateFuture, fadeScreen, true);
    }

    public void ChangeState(System.Type stateType, Future changeStateFuture = null, bool fadeScreen = false) {
        ChangeState(stateType, changeStateFuture, fadeScreen, false);
    }

    private void ChangeState(System.Type stateType, Future changeStateFuture, bool fadeScreen, bool isRestart) {
        if (changeStateFuture == null) {
            changeStateFuture = new Future();
        }

        GameState nextState = null;

        // Exact type match, so a subclass of stateType is not found.
        for (int i = 0; i < _availableGameStates.Length; i++) {
            if (_availableGameStates[i].GetType() != stateType) {
                continue;
            }

            nextState = _availableGameStates[i];
            break;
        }

        if (nextState == null) {
            Debug.LogError("[GameStateMachine] ChangeState failed: GameState type not found!");
            return;
        }

        // Unity runs the coroutine up to its first yield right away, and a validation failure is
        // recorded before that yield, so it is logged here.
        StartCoroutine(ChangeStateCoRoutine(nextState, changeStateFuture, isRestart));

        if (changeStateFuture.HasException) {
            Debug.LogError(changeStateFuture.Exception.Message);
        }
    }

    private IEnumerator ChangeStateCoRoutine(GameState nextState, Future changeStateFuture, bool isRestart) {

        //Validate state change. 

        if (CurrentState != null) {
            if (ValidateStateChange(nextState, isRestart) == false) {
                changeStateFuture.Exception = new Exception(String.Format("[GameStateMachine] Cannot perform transition from current game state \"{0}\" to: \"{1}\""
                                                            , CurrentState.GetType()
                                                            , nextState.GetType()));
                yield break;
            }

            Debug.Log(String.Format("[GameStateMachine] State Transition Start: {0} --> {1}", CurrentState.GetType(), nextState.GetType()));
        }

        //Load state. 
        Future loadStateFuture = new Future();
        // Pushed before loading so that PreviousState already reports the state being left while
        // the next state loads and enables.
        _previousStates.Push(CurrentState);
        yield return StartCoroutine(nextState.LoadState(loadStateFuture, isRestart));

        if (loadStateFuture.HasException) {
            _previousStates.Pop();
            changeStateFuture.Exception = loadStateFuture.Exception;
            changeStateFuture.SetAsFinished();
            // The caller's future is marked finished with the error before the rethrow ends this
            // coroutine.
            throw loadStateFuture.Exception;
        }

        //Hide and unload current state. 
        if (CurrentState != null && isRestart == false) {
            CurrentState.gameObject.SetActive(false);
            // Coroutines run on this machine, so the deactivated state's OnStateDisabled still
            // runs to the end. On a restart the state stays active and is not disabled.
            yield return StartCoroutine(CurrentState.OnStateDisabled(nextState));
        }

        //Activate next state.  
        nextState.gameObject.SetActive(true);
        CurrentState = nextState;
        yield return StartCoroutine(nextState.OnStateEnabled());

        GameState previousState = PreviousState();
        Debug.Log(String.Format("[GameStateMachine] State Transition Succesful: {0} --> {1}"
                                       , previousState == null ? "Initial State" : PreviousState().GetType().ToString()
                                       , CurrentState.GetType()));
        if (OnStateChanged != null) {
            OnStateChanged();
        }

        if (changeStateFuture != null) {
            changeStateFuture.SetAsFinished();
        }
    }

    private bool ValidateStateChange(GameState nextState, bool isRestart) {
        Debug.Log("VALIDATING STATE CHANGE!");

        // Matches by reference against each entry. On a restart any non-empty list passes, while
        // an empty list fails even a restart.
        for (int i = 0; i < nextState.ValidPreviousStates.Length; i++) {

            //NOTE:... if it's a restart, we don't validate anything.... go whereever we want.... for testing purposes. 
            if (!isRestart && CurrentState != nextState.ValidPreviousStates[i]) {
                continue;
            }

            Debug.Log(String.Format("STATE CHANGE VALIDATED: Current State: {0}; Next State: {1}; ValidPreviousState: {2}"
                                            , CurrentState.gameObject.name
                                            , nextState.gameObject.name
                                            , nextState.ValidPreviousStates[i].gameObject.name));

            return true;
        }

        Debug.Log("NOT VALIDATED!");
        return false;
    }
}
