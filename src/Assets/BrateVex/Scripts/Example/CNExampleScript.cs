using System.Collections;
using Assets.BrateVex.Scripts.Infra;
using Assets.BrateVex.Scripts.GUI;
using UnityEngine;

namespace Assets.BrateVex.Scripts.Example
{
    //This attached demo script is my main testbed for new ideas, so its constantly updated with new selftests
    //This is the structural starting point of a Unity game
    //Each  UI screen is a state , with its own GUI controller. They also have their individual tasks to be run when they are loaded/destroyed

    public class CNExampleScript : MonoBehaviour
    {
        /// <summary>
        /// Runs the transition test as a coroutine so it can wait across frames.
        /// </summary>
        public void Start()
        {
            StartCoroutine(TestMethod());
        }

        public System.Collections.IEnumerator TestMethod()
        {
            // State changes are requested only after Game reports that it is initialized. The
            // check runs once per frame.
            while (!Game.Instance.Initialized)
            {
                yield return 0;
            }

            //Transition to third state
            Debug.LogWarning("Trying to change to State 3");

            Future changedState = new Future();
            GameStateMachine.Instance.ChangeState(typeof (ExampleState3), changedState);

            // The loop ends on success or on an exception, so a failed transition does not stall
            // the test; the next transition runs either way.
            while (!changedState.IsFinished && !changedState.HasException)
            {
                yield return 0;
            }

            //Transition back to second state
            changedState.Reset();
            Debug.LogWarning("Trying to change to State 2");
            // The same future is reused here. The Reset call above must clear its finished state,
            // or the loop below would end at once.
            GameStateMachine.Instance.ChangeState(typeof (ExampleState2), changedState);
            while (!changedState.IsFinished && !changedState.HasException)
            {
                yield return 0;
            }

            //Test over
            Debug.LogWarning("Test finished!");
        }
    }

    /// <summary>
    /// Demo screen that logs its lifecycle hooks and forwards button clicks to the current state.
    /// </summary>
    class ExampleScreen1 : GUIController
    {
        //Future is a object that allows coroutines to wait for some information that's gonna be returned (Usually, with how many time they proceed to run in the future)
        //Whats most interesting about them is that they can be passed as the parameter for state transitions
        //That means you can wait for (or send separate commands) to the state while its running
        public override void OnGUIEnabledTasks()
        {
            Log("OnGUIEnabled");
        }

        //This is called just before the GUI gets destroyed
        public override void OnGUIDisabledTasks()
        {
            Log("OnGUIDisabled");
        }

        //...just like Awake(), this is called only once and at the very start of the GUIController life cicle
        protected override void AwakeTasks()
        {
            Log("AwakeTasks");
        }

        //You can split every single button on a different handler, or just one and check which button
        //called it by accessing "this"
        public void ChangeToState1_ButtonClick()
        {
            // Forwards the click to the current state by method name. With DontRequireReceiver, a
            // state that lacks that method ignores it silently.
            Log("ChangeToState1_ButtonClick");
            //you can change up to 3 transitions
            GameStateMachine.Instance.CurrentState.SendMessage("ChangeToState1", SendMessageOptions.DontRequireReceiver);
        }

        public void ChangeToState2_ButtonClick()
        {
            Log("ChangeToState2_ButtonClick");
            //you can change up to 3 transitions
            GameStateMachine.Instance.CurrentState.SendMessage("ChangeToState2", SendMessageOptions.DontRequireReceiver);
        }

        public void ChangeToState3_ButtonClick()
        {
            Log("ChangeToState3_ButtonClick");
            GameStateMachine.Instance.CurrentState.SendMessage("ChangeToState3", SendMessageOptions.DontRequireReceiver);
        }

        public void ShowDialog_ButtonClick()
        {
            // Runs as a coroutine so the click handler returns immediately while the dialog is
            // still open.
            Log("ShowDialog_ButtonClick");
            //Shows a pop-up dialog with up to 2 options to be selected
            //Check PanelController.ShowDialog for other passing parameters like dialog size
            StartCoroutine(ShowDialogCoRoutine());
        }

        /// <summary>
        /// Polls once per frame until the dialog's future finishes, then logs what it reports as
        /// selected.
        /// </summary>
        System.Collections.IEnumerator ShowDialogCoRoutine()
        {
            var otherMsgs = new string[] {"lol"};
            var future = PanelController.Instance.ShowDialog("CONTENT TEXT", "OK", "NOOO!",
                otherMsgs);

            while (!future.IsFinished) yield return 0;
            Log(string.Format("Dialog Option Selected: {0}", future.Value));
        }
    }
    /// <summary>
    /// Same as ExampleScreen1 without the dialog button.
    /// </summary>
    class ExampleScreen2 : GUIController
    {
        //Future is a object that allows coroutines to wait for some information that's gonna be returned (Usually, with how many time they proceed to run in the future)
        //Whats most interesting about them is that they can be passed as the parameter for state transitions
        //That means you can wait for (or send separate commands) to the state while its running
        public override void OnGUIEnabledTasks()
        {
            Log("OnGUIEnabled");
        }

        //This is called just before the GUI gets destroyed
        public override void OnGUIDisabledTasks()
        {
            Log("OnGUIDisabled");
        }

        //...just like Awake(), this is called only once and at the very start of the GUIController life cicle
        protected override void AwakeTasks()
        {
            Log("AwakeTasks");
        }

        //You can split every single button on a different handler, or just one and check which button
        //called it by accessing "this"
        public void ChangeToState1_ButtonClick()
        {
            Log("ChangeToState1_ButtonClick");
            //you can change up to 3 transitions
            GameStateMachine.Instance.CurrentState.SendMessage("ChangeToState1", SendMessageOptions.DontRequireReceiver);
        }

        public void ChangeToState2_ButtonClick()
        {
            Log("ChangeToState2_ButtonClick");
            //you can change up to 3 transitions
            GameStateMachine.Instance.CurrentState.SendMessage("ChangeToState2", SendMessageOptions.DontRequireReceiver);
        }

        public void ChangeToState3_ButtonClick()
        {
            Log("ChangeToState3_ButtonClick");
            GameStateMachine.Instance.CurrentState.SendMessage("ChangeToState3", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Same as ExampleScreen1 without the dialog button.
    /// </summary>
    class ExampleScreen3: GUIController
    {
        //Future is a object that allows coroutines to wait for some information that's gonna be returned (Usually, with how many time they proceed to run in the future)
        //Whats most interesting about them is that they can be passed as the parameter for state transitions
        //That means you can wait for (or send separate commands) to the state while its running
        public override void OnGUIEnabledTasks()
        {
            Log("OnGUIEnabled");
        }

        //This is called just before the GUI gets destroyed
        public override void OnGUIDisabledTasks()
        {
            Log("OnGUIDisabled");
        }

        //...just like Awake(), this is called only once and at the very start of the GUIController life cicle
        protected override void AwakeTasks()
        {
            Log("AwakeTasks");
        }

        //You can split every single button on a different handler, or just one and check which button
        //called it by accessing "this"
        public void ChangeToState1_ButtonClick()
        {
            Log("ChangeToState1_ButtonClick");
            //you can change up to 3 transitions
            GameStateMachine.Instance.CurrentState.SendMessage("ChangeToState1", SendMessageOptions.DontRequireReceiver);
        }

        public void ChangeToState2_ButtonClick()
        {
            Log("ChangeToState2_ButtonClick");
            //you can change up to 3 transitions
            GameStateMachine.Instance.CurrentState.SendMessage("ChangeToState2", SendMessageOptions.DontRequireReceiver);
        }

        public void ChangeToState3_ButtonClick()
        {
            Log("ChangeToState3_ButtonClick");
            GameStateMachine.Instance.CurrentState.SendMessage("ChangeToState3", SendMessageOptions.DontRequireReceiver);
        }
    }
}
