using Assets.BrateVex.Scripts.Infra;
using UnityEngine;

namespace Assets.BrateVex.Scripts.GUI
{
    /// <summary>
    /// Base for state-driven GUI controllers. It gives enable and disable hooks, a parent GameState
    /// and logging tagged with the concrete type name.
    /// </summary>
    public abstract class GUIController : BaseGUIController
    {
        // <summary>
        // Initialized is raised only on OnGUIEnabled. If the state doesn't use any
        // GUI Behaviour, it shouldn't be raised too.
        // </summary>
        private bool _initialized;

        // <summary>
        // Reference to the state that displays this Gui Controller.
        // </summary>
        private GameState _parentState;

        // <summary>
        // Reference to the GUILogger.
        // </summary>
        private GUILogger _log;

        // <Summary>
        // Behaviour to be followed at OnGUIEnabled for the controller to perform
        // required actions. (i.e.: change NGUI depth of the panel)
        // </Summary>
        public abstract void OnGUIEnabledTasks();

        // <Summary>
        // Behaviour to be followed at OnGUIDisabled for the controller to perform
        // required actions.
        // </Summary>
        public abstract void OnGUIDisabledTasks();

        // <Summary>
        // Behaviour to be followed at Awake for the controller to perform
        // required actions. (i.e.: initialize members)
        // </Summary>
        protected abstract void AwakeTasks();

        // <summary>
        // GUIController has initialized?
        // </summary>
        protected bool Initialized
        {
            get { return _initialized; }
        }

        // <summary>
        // Get parent state that displays this Gui Controller.
        // </summary>
        public GameState ParentState
        {
            // This stays null until SetParentState is called.
            get { return _parentState; }
        }

        // <summary>
        // Setter method to the Parent Game State.
        // </summary>
        public void SetParentState(GameState parentState)
        {
            _parentState = parentState;
        }

        // <summary>
        // Called when this GUIController is enabled.
        // </summary>
        public void OnGUIEnabled()
        {
            // Initialized is still false while OnGUIEnabledTasks runs, and becomes true only after
            // the tasks return without throwing.
            OnGUIEnabledTasks();
            _initialized = true;
        }

        // <summary>
        // Called when this GUIController is disabled.
        // </summary>
        public void OnGUIDisabled()
        {
            // The flag is cleared before OnGUIDisabledTasks, so those tasks already see
            // Initialized as false.
            _initialized = false;
            OnGUIDisabledTasks();
        }

        // <summary>
        // Unity method called when this GUIController is Awaked.
        // </summary>
        public void Awake()
        {
            // The logger is built before AwakeTasks so subclasses can log from there. The Log
            // helpers need Awake to have run first, or _log is null.
            _log = new GUILogger(GetType());
            AwakeTasks();
        }

        // <summary>
        // Calls Log method from Unity Debug (GUI).
        // </summary>
        protected void Log(object message, Object context = null)
        {
            _log.Log(message, context);
        }

        // <summary>
        // Calls LogWarning from Unity Debug (GUI).
        // </summary>
        protected void LogWarning(object message, Object context = null)
        {
            _log.LogWarning(message, context);
        }

        // <summary>
        // Calls LogError from Unity Debug (GUI).
        // </summary>
        protected void LogError(object message, Object context = null)
        {
            _log.LogError(message, context);
        }

        // <summary>
        // Calls LogException from Unity Debug (GUI).
        // </summary>
        protected void LogException(object message, Object context = null)
        {
            // The text is wrapped in an Exception by GUILogger, so it shows up as an exception
            // entry.
            _log.LogException(message, context);
        }

        // <summary>
        // Calls LogException from Unity Debug (GUI).
        // </summary>
        protected void LogException(System.Exception exception, Object context = null)
        {
            _log.LogException(exception, context);
        }
    }
}
