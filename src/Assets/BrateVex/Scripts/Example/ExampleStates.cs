/*
 * Every lifecycle step of these states does nothing: each coroutine ends on its first step, and
 * Init and Reset are empty. The only behaviour is switching. Each ChangeToState method hands a
 * Type to GameStateMachine.Instance.ChangeState, and the three empty subclasses exist so that
 * there are three distinct Types to pass.
 */
using System.Collections;
using Assets.BrateVex.Scripts.Infra;

namespace Assets.BrateVex.Scripts.Example
{
    /// <summary>
    /// Base of the example states: each answers the screens' ChangeToState1..3 messages.
    /// </summary>
    public abstract class ExampleState : GameState
    {
        protected override void Init()
        {
        }

        public override IEnumerator LoadStateTasks(Future future)
        {
            yield break;
        }

        public override IEnumerator OnStateEnabledTasks()
        {
            yield break;
        }

        public override IEnumerator OnStateDisabledTasks(bool isRestart)
        {
            yield break;
        }

        public override void Reset()
        {
        }

        public void ChangeToState1()
        {
            // The target is named by its Type, so the state machine tells the subclasses apart
            // only by their class.
            GameStateMachine.Instance.ChangeState(typeof(ExampleState1));
        }

        public void ChangeToState2()
        {
            GameStateMachine.Instance.ChangeState(typeof(ExampleState2));
        }

        public void ChangeToState3()
        {
            GameStateMachine.Instance.ChangeState(typeof(ExampleState3));
        }
    }

    /// <summary>
    /// Empty on purpose: each subclass is just a separate Type for the state machine to switch to.
    /// </summary>
    public class ExampleState1 : ExampleState
    {
    }

    public class ExampleState2 : ExampleState
    {
    }

    public class ExampleState3 : ExampleState
    {
    }
}
