/*
 * Base for game states with Init, EnterState, UpdateState and ExitState hooks. A state requests a
 * change through SwitchToState, which sets NextState and raises ReadyToSwitchState.
 */
using UnityEngine;

public abstract class GSBase
{
    public abstract void Init();
    public abstract void EnterState();
    public abstract void ExitState();
    public abstract void UpdateState();

    public bool ReadyToSwitchState { get; protected set; }
    public GameState NextState { get; protected set; }

    public GSBase(GameState state)
    {
        // Until a switch is requested, NextState holds the state's own GameState.
        ReadyToSwitchState = false;
        NextState = state;
    }

    protected virtual void SwitchToState(GameState gs)
    {
        NextState = gs;
        ReadyToSwitchState = true;
    }

    public virtual void OnGUI()
    {

    }
}
