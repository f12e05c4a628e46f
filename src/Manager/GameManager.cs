/*
 * Coordinates one run of the game as a static singleton. It tracks play time and pauses by setting
 * Time.timeScale, which it also drives through UIManager panels. It saves and loads progress
 * through FileStreamWithJson at a fixed path. Loading unpacks the save into its own fields and the
 * player's values, loads the saved scene asynchronously, and only then places the player at the
 * matching save volume. It also revives and resets the player. It marks the game finished, which
 * blocks pausing afterwards.
 */
using CommonEntity.Volume;
using Unit;
using Unit.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Util;

namespace Manager
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// The first instance to run Awake becomes Instance, and any later duplicate destroys its
        /// own GameObject.
        /// </summary>
        public static GameManager Instance { get; private set; }
        public UIManager ui;
        private const string SaveFilePath = @".\save";
        private int _currentSave;
        [HideInInspector] public Util.SaveObj SaveObj;
        private GameObject _player;
        private double _currentGameTime;
        private int _currentSavePoint;
        private int _nextScene;
        private bool _isPaused;
        public bool isFinished;

        private void Awake()
        {
            // Destroy takes effect at the end of the frame, so the rest of Awake still runs on a
            // duplicate.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
            }

            // The player is looked up only here, and every method below that uses _player relies
            // on this lookup.
            _player = GameObject.FindGameObjectWithTag("Player");
            _isPaused = false;
        }

        public void GameOver()
        {
            AudioManager.instance.PlayGameOverSound();
            if (ui != null)
                ui.ToggleDeathPanelOn();
        }

        void Update()
        {
            // Time.deltaTime is scaled, so while Pause holds timeScale at 0 the play clock does
            // not advance.
            if (SceneManager.loadedSceneCount != 0)
            {
                _currentGameTime += Time.deltaTime;
            }
        }

        public void Pause()
        {
            // Once Cong has set isFinished, both Pause and Unpause return without changing
            // anything.
            if (isFinished)
                return;
            Time.timeScale = 0f;
            _isPaused = true;
            ui.TogglePauseOn();
            AudioManager.instance.PlayOpenMenuSound();
        }

        public void Unpause()
        {
            if (isFinished)
                return;
            Time.timeScale = 1f;
            _isPaused = false;
            ui.TogglePauseOff();
        }


        /// <summary>
        /// Callers treat a null result as having no save.
        /// </summary>
        public SaveObj TryLoad()
        {
            return FileStreamWithJson.Load(SaveFilePath);
        }

        /// <summary>
        /// The deconstruction order must match the SaveObj built in SaveGameInfo: time, scene, save
        /// point, max mark stacks, current exp, needed exp, level interval.
        /// </summary>
        public void LoadGameInfo(SaveObj loadObj)
        {
            var playerController = _player.GetComponent<PlayerController>();
            (_currentGameTime, _nextScene, _currentSavePoint, 
                playerController.maxMarkStacks, playerController.currentExp, 
                playerController.needExp, playerController.levelInterval) = loadObj;
            
            // The player is placed in the completion callback because the save volumes belong to
            // the scene that is still loading.
            var operation = SceneManager.LoadSceneAsync(_nextScene);
            operation.completed += (operation) =>
            {
                var saveVolumes = GameObject.FindWithTag("Volume").transform.GetComponentsInChildren<SaveVolume>();
                foreach (var saveVolume in saveVolumes)
                {
                    // Only the x and y of the matching volume are used, with z forced to 0. If
                    // several volumes share the number, the last one in the list wins.
                    if (saveVolume.savePointNum == _currentSavePoint)
                    {
                        _player.transform.position = new Vector3(saveVolume.transform.position.x,
                            saveVolume.transform.position.y, 0);
                    }
                }

                // The loading screen is swapped for the HUD only once the scene has finished
                // loading.
                ui.Loading.SetActive(false);
                ui.HUD.SetActive(true);
            };
        }

        public void SaveGameInfo(int savePoint)
        {
            // The save point is stored first so that the SaveObj and later loads agree on it.
            _currentSavePoint = savePoint;
            var playerController = _player.GetComponent<PlayerController>();
            // The scene stored is the active scene's build index, which LoadGameInfo later loads.
            var saveObj = new Util.SaveObj(_currentGameTime, SceneManager.GetActiveScene().buildIndex,
                _currentSavePoint, playerController.maxMarkStacks, 
                playerController.currentExp, playerController.needExp, playerController.levelInterval);
            TrySave(saveObj);
        }

        private void TrySave(SaveObj saveObj)
        {
            FileStreamWithJson.Save(SaveFilePath, saveObj);
        }

        public void LoadScene(int i)
        {
            // timeScale is reset to 1 so that a scene loaded from a paused or finished state does
            // not start frozen.
            SceneManager.LoadScene(i);
            Time.timeScale = 1f;
        }
        
        public void RevivePlayer()
        {
            var playerController = _player.GetComponent<PlayerController>();
            // Animations are stopped first. Then health is refilled, the player is marked alive,
            // and stacks are set to 3. Finally the rigidbody is made dynamic and the collider
            // solid again.
            playerController.BaseUnitAnimator.ForceStopAnything();

            playerController.currentHealthPoint = playerController.maxHealthPoint;
            playerController.isAlive = true;
            playerController.PlayerRemainStacks = 3;
            
            var unit = _player.GetComponent<BaseUnit>();
            unit.rigidBody.bodyType = RigidbodyType2D.Dynamic;
            unit.collider2d.isTrigger = false;
            
        }

        public bool GetIsPaused() => _isPaused;

        public void AddPlayerStack()
        {
            _player.GetComponent<PlayerController>().AddStacks(1);
        }

        /// <summary>
        /// Shows the first creator panel and freezes time, but leaves isFinished unchanged.
        /// </summary>
        public void GameFinished()
        {
            ui.ToggleCreatorPanelOn();
            Time.timeScale = 0f;
        }

        public void Exit()
        {
            Application.Quit();
        }

        /// <summary>
        /// Setting isFinished blocks both Pause and Unpause until MainManuBtn or StartNewGame
        /// clears it.
        /// </summary>
        public void Cong()
        {
            isFinished = true;
            ui.ToggleCreatorPanel2On();
        }

        /// <summary>
        /// Runs RevivePlayer and then overrides its health refill with a fixed 100, also setting
        /// both stack values to 3.
        /// </summary>
        public void resetPlayer()
        {
            RevivePlayer();
            _player.GetComponent<PlayerController>().maxMarkStacks = 3;
            _player.GetComponent<PlayerController>().PlayerRemainStacks = 3;
            _player.GetComponent<PlayerController>().currentHealthPoint = 100;
        }
    }
}
