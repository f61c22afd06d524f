/*
 * Each frame, touches during the in-game state become a swipe-based shot, and then the Escape key
 * is handled according to the current game state. ProcessFireInput stores where the tracked finger
 * went down and keeps the live drag vector updated. When that same finger lifts, it stores the
 * swipe and sets ShotInput if the swipe is long enough; nothing in this class sets ShotInput back
 * to false. On Escape, the game pauses in-game; in the main menu, Escape closes the open modal or
 * asks to quit; in any other state, it returns to the main menu.
 */
using Assets.BrateVex.Scripts.Infra;
using UnityEngine;
using System.Collections;
using Assets.aaaGame.Scripts.States;

namespace Assets.aaaGame.Scripts.Infra
{
    /// <summary>
    /// Input manager class
    /// 
    /// Implements singleton pattern and provides input processing and quit info
    /// </summary>
    public sealed class InputManager : SingletonMonoBehaviour<InputManager>
    {
        public bool IsShooting;
        public Vector2 CurrentShotinputVector;
        /// <summary>
        /// Negated when ReverseShotInput is on, so a swipe of (30, -40) is reported as (-30, 40).
        /// </summary>
        public Vector2 ShotinputVector { get { return Game.Instance.GameConfiguration.ReverseShotInput ? -_shotInputVector : _shotInputVector; } }
        public bool ShotInput;

        private bool _ignoringShots;
        private bool _showingQuitDialog;

        private Vector2 _shotInputVector = Vector2.zero;
        private Vector2 _shotTouchBeginPosition = Vector2.zero;
        private Vector2 _shotTouchEndPosition = Vector2.zero;

        /// <summary>
        /// -1 means no finger has been tracked yet; each new touch replaces it, and it is not
        /// cleared when the finger lifts.
        /// </summary>
        private int _currentFingerID = -1;

        public void OnDrawGizmos()
        {
            // The spheres are drawn at the camera-relative points of the last swipe's start and
            // end.
            if (GameStateMachine.Instance.CurrentState is InGameState == false)
                return;

            if (!Camera.main)
                return;

            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(Camera.main.ScreenToWorldPoint(_shotTouchBeginPosition), 0.2f);
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(Camera.main.ScreenToWorldPoint(_shotTouchEndPosition), 0.2f);
        }

        public void Update()
        {
            // While this flag is set, all input is skipped, including Escape.
            if (Game.Instance.UsingOhShitButton)
                return;

            ProcessFireInput();

            if (Input.GetKeyUp(KeyCode.Escape)) // Only the escape key can be processed for all platforms
            {
                if (GameStateMachine.Instance.CurrentState is InGameState)
                {
                    // DontRequireReceiver lets a state without pauseGame ignore the message,
                    // whereas the backToMainMenu call below uses Unity's default of requiring a
                    // receiver.
                    GameStateMachine.Instance.CurrentState.SendMessage("pauseGame", SendMessageOptions.DontRequireReceiver);
                }
                else if (GameStateMachine.Instance.CurrentState is MainMenuState)
                {
                    if (GameStateMachine.Instance.CurrentState.ActiveModalGui != null)
                    {
                        GameStateMachine.Instance.CurrentState.ActiveModalGui.ForceResolveModalWindow();
                        // Returning here keeps one Escape press from both closing the modal and
                        // opening the quit dialog.
                        return; // Exit this function before showing the quit dialog that the player wants to dismiss
                    }

                    StartCoroutine(ShowQuitDialogCoRoutine());
                }
                else
                {
                    GameStateMachine.Instance.CurrentState.SendMessage("backToMainMenu");
                }
            }
        }

        /// <summary>
        /// Only takes effect when started as a coroutine. WaitForSeconds uses scaled time, and
        /// overlapping runs share one flag, so the first run to finish ends the pause.
        /// </summary>
        public IEnumerator IgnoreFireInputShortPeriod()
        {
            _ignoringShots = true;
            yield return new WaitForSeconds(0.2f);
            _ignoringShots = false;
        }

        private void ProcessFireInput()
        {
            // Shooting is cancelled when not in game, while time is stopped, or during the ignore
            // window; the begin position and finger ID are kept.
            if (GameStateMachine.Instance.CurrentState is InGameState == false || Mathf.Approximately(Time.timeScale, 0) || _ignoringShots)
            {
                IsShooting = false;
                return;
            }

            for (int i = 0; i < Input.touchCount; ++i)
            {
                Touch touch = Input.GetTouch(i);
                switch (touch.phase)
                {
                    // A new touch takes over tracking even if another finger is still down.
                    case TouchPhase.Began:
                        _shotTouchBeginPosition = touch.position;
                        IsShooting = true;
                        _currentFingerID = touch.fingerId;
                        break;
                    case TouchPhase.Ended:
                        // Lift-offs from fingers other than the tracked one are ignored.
                        if (_currentFingerID != touch.fingerId)
                            break;

                        IsShooting = false;
                        _shotTouchEndPosition = touch.position;
                        _shotInputVector = _shotTouchEndPosition - _shotTouchBeginPosition;
                        // Threshold in screen pixels: a swipe from (100,100) to (110,110) is about
                        // 14.1 and fires nothing, while one to (100,120) is 20 and fires. The
                        // vector is stored either way.
                        if (_shotInputVector.magnitude > 15)
                            ShotInput = true;
                        break;
                }
                // This also runs for the Ended phase, so after release the vector holds the final
                // drag.
                if (_currentFingerID == touch.fingerId)
                    CurrentShotinputVector = touch.position - _shotTouchBeginPosition;
            }
        }

        private IEnumerator ShowQuitDialogCoRoutine()
        {
            // Stops repeated Escape presses from stacking a second quit dialog.
            if (_showingQuitDialog)
            {
                yield break;
            }
            _showingQuitDialog = true;
            Future<int> future = PanelController.Instance.ShowDialog(Language.Get("Dialog_QuitGame"), Language.Get("Misc_Yes"), Language.Get("Misc_No"));
            // Polls once per frame until the dialog is answered.
            while (!future.IsFinished) { yield return 0; }
            _showingQuitDialog = false;
            if (future.Value == (int)DIALOGRESPONSE.YES)
            {
                QuitGame();
            }
        }

        public void QuitGame()
        {
            Application.Quit();
        }
    }
}
