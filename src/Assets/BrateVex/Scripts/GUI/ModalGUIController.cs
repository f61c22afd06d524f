using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.BrateVex.Scripts.Infra;
using UnityEngine;

namespace Assets.BrateVex.Scripts.GUI
{
    /// <summary>
    /// Base for pop-up windows that can pause time. A window is pushed on the shared stack when
    /// shown, popped when resolved, then destroyed.
    /// </summary>
    public abstract class ModalGUIController : BaseGUIController {

        /// <summary>
        /// The stack is static, so it is shared by every modal and outlives scene changes.
        /// </summary>
        public static Stack<ModalGUIController> ModalGuiControllersStack = new Stack<ModalGUIController>();

        // <summary>
        // Tells if the timescale must be turned to 0 when this modal window
        // is shown. Also turns it back to 1 when the window is resolved.
        // </summary>
        [SerializeField]
        private bool PauseTimeScale = true;

        // <summary>
        // The close button of the modal window.
        // </summary>
        public UIButton CloseButton;
        
        // <summary>
        // Future object responsible for manage the current dialog and return it value assync.
        // </summary>
        private Future<object> _currentFuture;

        // <summary>
        // Returns the current future object.
        // <summary>
        public Future<object> CurrentFuture
        {
            get { return _currentFuture; }
        }

        // <summary>
        // If the modal is already resolved.
        // <summary>
        protected bool IsResolved;

        // <summary>
        // If the close behaviour will be ignored for the current window.
        // <summary>
        protected bool IgnoreCurrentWindowResolution;

        // <summary>
        // If the current window was forcefully resolved.
        // <summary>
        protected bool ResolutionWasForced;

        // <summary>
        // Used internally to avoid concurrency issues.
        // <summary>
        private bool _resolvingWindow;

        /// <summary>
        /// Main routine (i.e.: set references, modify values).
        /// <summary>
        protected abstract void InitDialogTasks();

        /// <summary>
        /// Destroyer routine (i.e.: dispose/calls programmed to be called when modal window finishes).
        /// <summary>
        protected abstract IEnumerator ResolveModalWindowTasks();
     
        // <summary>
        // Initializes the modal window (when a state is going to display it).
        // </summary>
        // <returns>Returns the Future responsible for the dialog.</returns>
        public Future<object> InitModalWindow()
        {
            // This dialog should be always at front
            SendToFront();

            // Init future members
            _currentFuture = new Future<object>();

            // Makes the close button resolve this modal window.
            if (CloseButton)
            {
                // A close click sends ResolveModalWindow to this window with no parameter.
                var closeButtonListener = CloseButton.gameObject.GetComponent<GUIEventListener>();
                if (closeButtonListener == null)
                    closeButtonListener = CloseButton.gameObject.AddComponent<GUIEventListener>();
                closeButtonListener.TargetGameObject = gameObject;
                closeButtonListener.OnClickMethodName = "ResolveModalWindow";
            }

            // Stops the game while the modal windows is up.
            if (PauseTimeScale) {
                // Update re-applies the pause every frame until the window is resolved.
                Time.timeScale = 0.0f;
            }

            // The subclass setup runs while the object may still be inactive, and before the
            // window goes on the stack.
            InitDialogTasks();

            // Enabling the modal window
            gameObject.SetActive(true);

            // The window goes on the stack only after setup and activation have succeeded.
            ModalGuiControllersStack.Push(this);

            return _currentFuture;
        }

        /// <summary>
        /// Call it if you just want to resolve the modal window.
        /// Result will be forcefully true.
        /// Mainly used to resolve (force) modal windows in a State Transition.
        /// This should be called if only ONE modal needs to be resolved.
        /// If multiple modals should be closed, using ModalGuiControllersStack
        /// should be the appropriate thing to do.
        /// </summary>
        /// <param name="stateTransition">If this is true, the behaviour will be forcequit.</param>
        public void ForceResolveModalWindow(bool stateTransition = false)
        {
            // While a resolution is in progress, further calls are ignored unless they come from a
            // state transition.
            if (_resolvingWindow && !stateTransition)
            {
                return;
            }

            // This is set before resolving so that ResolveModalWindowTasks can tell a forced close
            // from a button close.
            ResolutionWasForced = true;
            ResolveModalWindow(stateTransition);
        }

        /// <summary>
        /// This call is tied to the modal close button.
        /// </summary>
        protected void ResolveModalWindow()
        {
            // This is the parameterless entry point the close button's listener is wired to.
            ResolveModalWindow(false);
        }

        /// <summary>
        /// Makes every call needed when we need to close a modal window.
        /// This is the main function of this class.
        /// Most times this function will be called from ModalCloseButton.
        /// </summary>
        /// <param name="stateTransition">If this is true, the behaviour will be forcequit.</param>
        protected void ResolveModalWindow(bool stateTransition)
        {
            // The flag blocks repeated clicks from starting several coroutines. A state transition
            // still gets through.
            if (_resolvingWindow && !stateTransition)
            {
                return;
            }

            // StartCoroutine needs this GameObject to be active. A state transition replaces a
            // resolution already running, so the window is taken off the stack only once.
            if (_resolvingWindow)
                StopAllCoroutines();
            _resolvingWindow = true;
            StartCoroutine(ResolveModalWindowCoRoutine(stateTransition));
        }

        /// <summary>
        /// Main coroutine for ResolveModalWindow, so it can have more than 1 frame
        /// to conclude it's tasks.
        /// </summary>
        /// <param name="stateTransition">If this is true, the behaviour will be forcequit.</param>
        /// <returns></returns>
        private IEnumerator ResolveModalWindowCoRoutine(bool stateTransition = false)
        {
            // Making sure everything is close before calling the method, avoiding
            // stackoverflow from _resolvingWindow call everytime.
            yield return null;

            // A state transition skips the subclass tasks and the ignore check, and closes right
            // away.
            if (!stateTransition)
            {
                yield return StartCoroutine(ResolveModalWindowTasks());
            }

            // used on tasks where we should ignore the close behaviour
            if (!stateTransition && (IgnoreCurrentWindowResolution))
            {                
                // The window stays open and every flag is reset, so it can be resolved again
                // later.
                Debug.LogWarning(string.Format("Ignored Resolution for Panel: {0}", gameObject.name));
                ResolutionWasForced = false;
                IgnoreCurrentWindowResolution = false;
                _resolvingWindow = false;                
                yield break;
            }

            // Each completed resolution, forced or not, takes this window off the stack, wherever
            // it stands in it.
            ModalGuiControllersStack = new Stack<ModalGUIController>(ModalGuiControllersStack.Where(modal => modal != this).Reverse());

            // Time should be running back
            if (PauseTimeScale) {
                // Time is set back to 1 whatever the value was before the window opened.
                Time.timeScale = 1.0f;
            }

            // Update stops forcing the pause once this is set.
            IsResolved = true;

            // Setting the future object to the result of the current dialog
            _currentFuture.SetAsFinished();

            // The future is finished before the object is destroyed, so callers are notified
            // first.
            Destroy(gameObject);
        }

        /// <summary>
        /// Forcing the timescale to be 0 if it is not and this modal window is active.
        /// </summary>
        public virtual void Update()
        {
            // Anything that restarts time while this window is open gets overridden on the next
            // frame.
            if (!IsResolved && PauseTimeScale && !Mathf.Approximately(Time.timeScale, 0f))
            {
                Time.timeScale = 0f;
            }
        }
    }
}
