/*
 * Moves an object along a repeating path. It goes straight ahead for initialMoveDist, then makes a
 * vertical loop of loopTime seconds that drifts forward, then goes straight ahead for
 * finalMoveDist. After that it jumps back to its enable position and starts again. SetState gives
 * each phase its duration, from distance over velocity or from loopTime. LateUpdate counts that
 * duration down and advances the position for the current phase.
 */
using UnityEngine;

public class CuriosityObjectTest2 : MonoBehaviour
{
    public float velocity;
    public float initialMoveDist;
    public float loopTime;
    public float loopSize;
    public float forwardVelocityInLoop;
    public float finalMoveDist;

    private enum State
    {
        InitialMove,
        Loop,
        FinalMove,
    }

    private Vector3 initialPos;
    private Vector3 loopStartPos;

    private State state;

    private float timeRemainingInState;

    private void OnEnable()
    {
        this.initialPos = this.transform.position;

        this.SetState(State.InitialMove);
    }

    private void SetState(State newState)
    {
        this.state = newState;

        switch(newState)
        {
            case State.InitialMove:
                // Duration is distance over speed: 4 units at velocity 2 take 2 seconds. A
                // velocity of 0 makes the duration infinite or NaN, so the phase never ends.
                this.timeRemainingInState = this.initialMoveDist / this.velocity;
                // Going back to the saved start makes every cycle begin in the same place.
                this.transform.position = this.initialPos;
                break;

            case State.Loop:
                this.loopStartPos = this.transform.position;
                this.timeRemainingInState = this.loopTime;
                break;

            case State.FinalMove:
                this.timeRemainingInState = this.finalMoveDist / this.velocity;
                break;
        }
    }

    private void LateUpdate()
    {
        // The countdown comes before the move, so the last frame of a phase can overshoot its
        // distance by up to one frame's step.
        this.timeRemainingInState -= Time.deltaTime;
        
        switch(this.state)
        {
        case State.InitialMove:
            this.transform.position += this.transform.forward * Time.deltaTime * this.velocity;

            if(this.timeRemainingInState <= 0f)
            {
                this.SetState(State.Loop);
            }
            break;

        case State.Loop:
            // The loop's centre point drifts forward at forwardVelocityInLoop.
            this.loopStartPos += Time.deltaTime * this.transform.forward * this.forwardVelocityInLoop;
            var forwardWiggle = this.transform.forward * Mathf.Sin((this.loopTime - this.timeRemainingInState) * Mathf.PI * 2 / this.loopTime) * this.loopSize;
            // The angle runs from 0 to 2π over loopTime. The forward offset is loopSize·sin, and
            // the upward offset is loopSize·(1 − cos), since sin(θ − π/2) = −cos θ. Together they
            // trace a vertical circle of radius loopSize that starts and ends at the entry point,
            // peaking at 2·loopSize high.
            var sideWiggle = this.transform.up * Mathf.Sin((this.loopTime - this.timeRemainingInState) * Mathf.PI * 2 / this.loopTime - Mathf.PI/2f) * this.loopSize +
                this.transform.up * this.loopSize;
            // Position is assigned rather than added, so each frame places the object on the
            // circle around the drifting point.
            this.transform.position = forwardWiggle + sideWiggle + this.loopStartPos;

            if(this.timeRemainingInState <= 0f)
            {
                this.SetState(State.FinalMove);
            }
            break;

        case State.FinalMove:
            this.transform.position += this.transform.forward * Time.deltaTime * this.velocity;

            if(this.timeRemainingInState <= 0f)
            {
                this.SetState(State.InitialMove);
            }
            break;
        }
    }
}
