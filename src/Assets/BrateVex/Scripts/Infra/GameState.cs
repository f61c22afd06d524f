/*
 * Base component for one game state: it owns the state's UI panels, picks its soundtrack and
 * tracks at most one modal window. LoadState, OnStateEnabled and OnStateDisabled run as coroutines
 * on Game's instance, and each wraps an abstract task method that subclasses supply. Panels are
 * shared between consecutive states. When loading, a panel whose GUI type also appeared among the
 * previous state's prefabs is reused from PanelController's hierarchy. When leaving, a panel whose
 * type appears among the next state's prefabs is kept rather than destroyed. _instantiatedPanels
 * links these steps and is filled by LoadState before OnStateEnabled enables its entries.
 */
using Assets.BrateVex.Scripts.GUI;
using Assets.BrateVex.Scripts.Infra;
using Assets.aaaGame.Scripts.Infra;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;using System;

namespace Assets.BrateVex.Scripts.Infra
{
    public abstract class GameState : MonoBehaviour
    {
        public string[] Soundtrack;
        [NonSerialized] public AudioObject CurrentMusic;

        [SerializeField] private GameState[] _validPreviousStates;

        public bool AutoLoadPanels = true;
        [SerializeField] private GameObject[] _panels;

        /// <summary>
        /// Created lazily in LoadState. OnStateEnabled and OnStateDisabled index it, so they rely
        /// on LoadState having run first.
        /// </summary>
        private List<GameObject> _instantiatedPanels;

        public GameState[] ValidPreviousStates { get { return _validPreviousStates; } }
        public GameObject[] Panels { get { return _panels; } } 

        private bool _initialized;
        protected bool Initialized { get { return _initialized; } }

        protected Future ActiveModalGUIFuture { get; set; }

        private ModalGUIController _activeModalGUI;
        public ModalGUIController ActiveModalGui
        {
            get { return _activeModalGUI; }
        }

        /// <summary>
        /// Returns null when a modal of exactly the same type is already active, so callers must
        /// handle null. Otherwise it first forces the current modal to resolve with false. A type
        /// that does not derive from ModalGUIController is only logged and is still passed to
        /// PanelController.
        /// </summary>
        public Future ShowModalWindow(Type modalType)
        {
            if (_activeModalGUI != null && _activeModalGUI.GetType() == modalType)
            {
                return null;
            }

            TryDisposeCurrentActiveModalGUI();

            if (!modalType.IsSubclassOf(typeof(ModalGUIController)))
            {
                Debug.LogError(string.Format("[ShowModalWindow] Incorrect parameter, target class doesn't derive from ModalGUIController: {0}", modalType));
            }

            ActiveModalGUIFuture = PanelController.Instance.ShowModalWindow(modalType, out _activeModalGUI);

            return ActiveModalGUIFuture;
        }

        /// <summary>
        /// If a future exists but its modal object is gone, only the future is cleared. If the
        /// modal still exists, it is resolved with false, and this method leaves the future and
        /// _activeModalGUI unchanged.
        /// </summary>
        private void TryDisposeCurrentActiveModalGUI()
        {
            if (ActiveModalGUIFuture != null)
            {
                if (_activeModalGUI == null)
                {
                    ActiveModalGUIFuture = null;
                }
                else
                {
                    _activeModalGUI.ForceResolveModalWindow(false);
                }
            }
        }

        protected abstract void Init();
        public abstract IEnumerator LoadStateTasks(Future future);
        public abstract IEnumerator OnStateEnabledTasks();
        public abstract IEnumerator OnStateDisabledTasks(bool isRestart);
        public abstract void Reset();

        public AudioObject PlayStateSoundtrack()
        {
            var oldMusic = AudioController.GetCurrentMusic();

            // An empty or missing soundtrack stops whatever music is playing.
            if (Soundtrack == null || Soundtrack.Length == 0)
            {
                if (oldMusic != null)
                    AudioController.StopMusic();
                return null;
            }

            // Integer Random.Range excludes the upper bound, so with 3 tracks the index is 0, 1 or
            // 2.
            var randomIndex = UnityEngine.Random.Range(0, Soundtrack.Length);

            // If the chosen track is already playing, it is kept rather than restarted, so the
            // music is not cut when the same track is picked again.
            if (oldMusic != null && oldMusic.audioID == Soundtrack[randomIndex])
            {
                CurrentMusic = oldMusic;
                return CurrentMusic;
            }

            CurrentMusic = AudioController.PlayMusic(Soundtrack[randomIndex]);
            return CurrentMusic;
        }

        public IEnumerator LoadState(Future future, bool isRestart)
        {
            PanelController.Instance.LoadingController.SetLoadingState(state: true);

            if (_instantiatedPanels == null)
                _instantiatedPanels = new List<GameObject>();

            // Clearing the flag makes OnStateEnabled run Init again after every load.
            _initialized = false;

            // On a restart the panels are not instantiated again; the list kept by OnStateDisabled
            // is reused instead.
            if (!isRestart)
                for (int i = 0, max = _panels.Length; i < max; ++i)
                {
                    var panelObject = _panels[i];
                    InstantiatePanelInternal(panelObject);
                }

            yield return Game.Instance.StartCoroutine(LoadStateTasks(future));

            Reset();

            yield return new WaitForEndOfFrame();

            // The future is finished only if the load tasks did not set an exception, so a
            // reported failure is not overwritten.
            if (!future.HasException)
                future.SetAsFinished();

            PanelController.Instance.LoadingController.SetLoadingState(state: false);
        }

        public IEnumerator OnStateEnabled()
        {
            PlayStateSoundtrack();

            // Init runs once per load, before the subclass tasks. Panels are enabled only after
            // those tasks finish.
            if (!_initialized)
            {
                Init();
                _initialized = true;
            }

            yield return Game.Instance.StartCoroutine(OnStateEnabledTasks());

            for (int i = 0, max = _instantiatedPanels.Count; i < max; ++i)
            {
                EnablePanelInternal(_instantiatedPanels[i]);
            }
        }

        /// <summary>
        /// Searches the previous state's panel prefabs for this prefab's GUI type. On a match, it
        /// reuses the live instance found by type under PanelController. If that lookup fails, it
        /// logs a warning, stops searching and creates a new instance.
        /// </summary>
        GameObject InstantiatePanelInternal(GameObject panelPrefab)
        {
            var instantiate = true;
            GameObject panelGameObject = null;
            var guiController = panelPrefab.GetComponent<GUIController>();

            var previousState = GameStateMachine.Instance.PreviousState();
            if (previousState != null)
            {
                var targetGuiType = guiController.GetType();
                for (int i = 0; i < previousState.Panels.Length; i++)
                {
                    if (previousState.Panels[i].GetComponent(targetGuiType))
                    {
                        var gPanel = PanelController.Instance.GetComponentInChildren(targetGuiType);
                        if (gPanel == null)
                        {
                            Debug.LogWarning(string.Format("[InstantiatePanel] Couldn't find panel of type {0}, this may lead to inconsistencies!", targetGuiType));
                            break;
                        }

                        panelGameObject = gPanel.gameObject;
                        instantiate = false;
                    }
                }
            }

            if (instantiate)
            {
                panelGameObject = PanelController.Instance.InstantiatePanel(panelPrefab);
                // New instances start inactive until EnablePanelInternal switches them on.
                panelGameObject.SetActive(false);
            }

            // DontRequireReceiver lets panels without a SetParentState method ignore the message.
            panelGameObject.SendMessage("SetParentState", this, SendMessageOptions.DontRequireReceiver);

            _instantiatedPanels.Add(panelGameObject);
            return panelGameObject;
        }

        void EnablePanelInternal(GameObject panelGameObject)
        {
            // OnGUIEnabled runs before the object is activated.
            var guiController = panelGameObject.GetComponent<GUIController>();
            
            guiController.OnGUIEnabled();
            panelGameObject.SetActive(true);
        }

        /// <summary>
        /// Lets subclasses add a panel in the middle of a state. The panel is tracked so it is
        /// handled on exit, and it is enabled immediately.
        /// </summary>
        protected GameObject InstantiatePanel(GameObject panelPrefab)
        {
            var panelGameObject = InstantiatePanelInternal(panelPrefab);

            EnablePanelInternal(panelGameObject);

            return panelGameObject;
        }

        /// <summary>
        /// OnStateDisabled passes false because removing items during its index loop would skip the
        /// next element; it clears the list afterwards instead.
        /// </summary>
        protected void RemovePanel(GameObject panelGameObject, bool removeFromInstantiatedList = true)
        {
            var guiController = panelGameObject.GetComponent<GUIController>();
            guiController.OnGUIDisabled();

            if (removeFromInstantiatedList)
                _instantiatedPanels.Remove(panelGameObject);

            Destroy(panelGameObject);
        }

        public IEnumerator OnStateDisabled(GameState nextState)
        {
            // Example: with panels A and B here and prefabs B and C in the next state, A is
            // destroyed and B is kept for the next state to find again.
            bool isRestart = nextState == this;
            yield return Game.Instance.StartCoroutine(OnStateDisabledTasks(isRestart));

            TryDisposeCurrentActiveModalGUI();

            for (int i = 0; i < _instantiatedPanels.Count; i++)
            {
                bool shouldIgnorePanelRemoval = false;
                var guiController = _instantiatedPanels[i].GetComponent<GUIController>();
                var currentGuiType = guiController.GetType();

                for (int j = 0; j < nextState.Panels.Length; j++)
                {
                    if (nextState.Panels[j].GetComponent(currentGuiType))
                    {
                        Debug.Log(string.Format("[OnStateDisabled] Got GUI Controller of type: {0}, no need to remove it", guiController.GetType()));
                        shouldIgnorePanelRemoval = true;
                        break;
                    }
                }

                if (shouldIgnorePanelRemoval)
                    continue;

                RemovePanel(_instantiatedPanels[i], false);
            }

            // The list is cleared whether or not panels were destroyed; panels that were kept are
            // found again through the hierarchy. On a restart it is kept, since LoadState does not
            // look the panels up again and OnStateEnabled re-enables them from it.
            if (!isRestart)
                _instantiatedPanels.Clear();
        }
    }
}
