/*
 * Drives the menus and in-game panels. In the scene with build index 0 it shows a start screen,
 * and any key opens the main menu. Panels opened through ShowPanel go on a history stack that Esc
 * walks back through. Volume sliders write to AudioListener or AudioManager and persist in
 * PlayerPrefs. LoadVolume reapplies the stored values before play starts or options open. The
 * button handlers hand off to GameManager for new game, continue, retry and main menu flows, which
 * switch between the loading screen, the HUD and the menu canvas.
 */
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using TMPro;
using Unity.VisualScripting;
using Unit.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Manager
{
    public class UIManager : MonoBehaviour
    {
        [NotNull] public GameObject HUD;
        [NotNull] public GameObject Loading;
        [NotNull] public GameObject deathPanel;
        [NotNull] public GameObject pausePanel;
        [NotNull] public GameObject creatorPanel;
        [NotNull] public GameObject creatorPanel2;
        [NotNull] public GameObject creatorPanel3;
        [NotNull] public GameObject optionPanel;
        [NotNull] public GameObject mainMenuCanvas;
        [NotNull] public GameObject mainMenuPanel;
        [NotNull] public GameObject settingsPanel;
        [NotNull] public GameObject startGamePanel;
        [NotNull] public GameObject startScreen;

        /// <summary>
        /// Each slider array is read at indices 0 and 1, so each needs at least two sliders. Both
        /// copies get the same listener and the same stored value.
        /// </summary>
        public Slider[] volumeSlider;       // 主音量滑块
        public Slider[] sfxVolumeSlider;    // 音效滑块
        public Slider[] musicVolumeSlider;  // 音乐滑块
        public TextMeshProUGUI CPText;
        public Button CPB;

        /// <summary>
        /// The top of the stack is the panel currently shown, and the panels beneath it are hidden.
        /// </summary>
        private Stack<GameObject> panelHistory = new Stack<GameObject>();

        void Start()
        {
            // Outside the build-index-0 scene, no start screen is shown and no slider listeners
            // are added.
            if (SceneManager.GetActiveScene().buildIndex > 0)
                return;
            ShowStartScreen();
            volumeSlider[0].onValueChanged.AddListener(SetVolume);
            sfxVolumeSlider[0].onValueChanged.AddListener(SetSFXVolume);
            musicVolumeSlider[0].onValueChanged.AddListener(SetMusicVolume);
            
            volumeSlider[1].onValueChanged.AddListener(SetVolume);
            sfxVolumeSlider[1].onValueChanged.AddListener(SetSFXVolume);
            musicVolumeSlider[1].onValueChanged.AddListener(SetMusicVolume);
        }

        void Update()
        {
            if (SceneManager.GetActiveScene().buildIndex > 0)
                return;
            // 如果开始界面显示且有任意按键按下
            if (Input.anyKeyDown && startScreen.activeSelf)
            {
                // On the start screen any key, Esc included, opens the main menu. Esc reaches
                // GoBack only while the start screen is hidden.
                ShowMainMenu();
                AudioManager.instance.PlayButtonClickSound();
            }
            // 如果 Esc 键被按下，则返回上一级菜单
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                GoBack();
                AudioManager.instance.PlayButtonClickSound();
            }
        }

        #region ShowPanelFuc

        public void ShowStartScreen()
        {
            ShowPanel(startScreen);
        }

        public void ShowMainMenu()
        {
            ShowPanel(mainMenuPanel);
        }

        public void ShowStartGameMenu()
        {
            ShowPanel(startGamePanel);
        }
        
        public void ShowSettingsMenu()
        {
            ShowPanel(settingsPanel);
        }
        
        public void ShowCreator()
        {
            ShowPanel(creatorPanel3);
        }
        
        #endregion


        /// <summary>
        /// Example: start screen, then main menu, then settings leaves the stack as [start, main,
        /// settings], with only settings active. Showing the same panel twice pushes it twice.
        /// </summary>
        private void ShowPanel(GameObject panel)
        {
            // 隐藏当前显示的面板
            if (panelHistory.Count > 0)
            {
                panelHistory.Peek().SetActive(false);
            }

            // 显示新的面板，并将其加入历史记录栈中
            panel.SetActive(true);
            panelHistory.Push(panel);
        }

        /// <summary>
        /// At least one panel always stays on the stack. From [start, main, settings], GoBack hides
        /// settings and shows main; at [start] it does nothing.
        /// </summary>
        public void GoBack()
        {
            if (panelHistory.Count > 1)
            {
                // 从历史记录栈中弹出当前显示的面板并隐藏
                panelHistory.Pop().SetActive(false);
                // 显示上一级面板
                panelHistory.Peek().SetActive(true);
            }
        }


        /// <summary>
        /// Volume is applied and the player reset before scene 1 starts loading. On completion the
        /// player is moved to the PlayerStart object and the HUD replaces the loading screen.
        /// </summary>
        public void StartNewGame()
        {
            LoadVolume();
            mainMenuCanvas.SetActive(false);
            Loading.SetActive(true);
            creatorPanel2.SetActive(false);
            GameManager.Instance.resetPlayer();
            var operation = SceneManager.LoadSceneAsync(1);
            operation.completed += (operation) =>
            {
                // isFinished is cleared so that Pause works again in the new run.
                GameManager.Instance.isFinished = false;
                GameObject.FindWithTag("Player").transform.position = GameObject.FindWithTag("PlayerStart").transform.position;
                HUD.SetActive(true);
                Loading.SetActive(false);
            };
        }

        public void ContinueGame()
        {
            LoadVolume();
            mainMenuCanvas.SetActive(false);
            Loading.SetActive(true);
            var gameManager = GameManager.Instance;
            var saveObj = gameManager.TryLoad();
            // Without a save, continue stays in the main menu.
            if (saveObj == null)
            {
                Loading.SetActive(false);
                mainMenuCanvas.SetActive(true);
                return;
            }
            gameManager.LoadGameInfo(saveObj);
            // RevivePlayer runs right after the asynchronous load begins, before the saved scene
            // has finished loading.
            gameManager.RevivePlayer();
        }

        /// <summary>
        /// Each setter applies the value and stores it under its PlayerPrefs key, which LoadVolume
        /// reads back.
        /// </summary>
        public void SetVolume(float volume)
        {
            AudioListener.volume = volume;
            PlayerPrefs.SetFloat("MasterVolume", volume);
        }

        public void SetSFXVolume(float volume)
        {
            AudioManager.instance.SetSFXVolume(volume);
            PlayerPrefs.SetFloat("SFXVolume", volume);     
        }

        public void SetMusicVolume(float volume)
        {
            AudioManager.instance.SetMusicVolume(volume);
            PlayerPrefs.SetFloat("MusicVolume", volume);
        }
        
        /// <summary>
        /// Each stored value defaults to 1 when absent. Assigning a slider's value fires its
        /// onValueChanged listeners when the value changes, which store the same value again.
        /// </summary>
        private void LoadVolume()
        {
            // 主音量
            if (volumeSlider != null)
            {
                float masterVolume = PlayerPrefs.GetFloat("MasterVolume", 1f);
                volumeSlider[0].value = masterVolume;
                volumeSlider[1].value = masterVolume;
                AudioListener.volume = masterVolume;
            }

            // 音效
            if (sfxVolumeSlider != null)
            {
                float sfxVolume = PlayerPrefs.GetFloat("SFXVolume", 1f);
                sfxVolumeSlider[0].value = sfxVolume;
                sfxVolumeSlider[1].value = sfxVolume;
                AudioManager.instance.SetSFXVolume(sfxVolume);
            }

            // 音乐
            if (musicVolumeSlider != null)
            {
                float musicVolume = PlayerPrefs.GetFloat("MusicVolume", 1f);
                musicVolumeSlider[0].value = musicVolume;
                musicVolumeSlider[1].value = musicVolume;
                AudioManager.instance.SetMusicVolume(musicVolume);
            }
        }
        
        public void QuitGame()
        {
            Application.Quit();
        }
        
        public void ResumeBtn()
        {
            GameManager.Instance.Unpause();
        }

        public void OptionBtn()
        {
            ToggleOptionPanelOn();
        }

        public void CloseOptionBtn()
        {
            ToggleOptionPanelOff();
        }

        public void CreatorBtn()
        {
            ToggleCreatorPanelOn();
        }
        
        public void CloseCreatorBtn()
        {
            ToggleCreatorPanelOff();
        }

        /// <summary>
        /// With no save, the retry returns to the main menu. Otherwise the saved game is reloaded
        /// and the player revived. The HUD swap happens later, in LoadGameInfo's completion
        /// callback.
        /// </summary>
        public void RetryBtn()
        {
            var gameManager = GameManager.Instance;
            var saveObj = gameManager.TryLoad();
            deathPanel.SetActive(false);
            Loading.SetActive(true);

            if (saveObj == null)
            {
                Loading.SetActive(false);
                MainManuBtn();
                return;
            }
            gameManager.LoadGameInfo(saveObj);
            Loading.SetActive(true);
            ToggleDeathPanelOff();
            gameManager.RevivePlayer();
            Loading.SetActive(false);
        }
        
        /// <summary>
        /// The panel stack is rebuilt by showing the start screen and going back twice. Example:
        /// from [start, main, startGame], this pushes start and then pops start and startGame,
        /// leaving the main menu visible.
        /// </summary>
        public void MainManuBtn()
        {
            LoadVolume();
            var gameManager = GameManager.Instance;
            gameManager.LoadScene(0);
            deathPanel.SetActive(false);
            TogglePauseOff();
            ToggleDeathPanelOff();
            mainMenuCanvas.SetActive(true);
            ShowStartScreen();
            GoBack();
            GoBack();
            // isFinished must be cleared before Unpause, since Unpause returns early while it is
            // set. Unpause also restores timeScale to 1 and hides the pause panel.
            gameManager.isFinished = false;
            gameManager.Unpause();
        }

        public void ToggleDeathPanelOn()
        {
            deathPanel.SetActive(true);
        }

        public void ToggleDeathPanelOff()
        {
            deathPanel.SetActive(false);
        }

        public void TogglePauseOn()
        {
            pausePanel.SetActive(true);
        }

        public void TogglePauseOff()
        {
            pausePanel.SetActive(false);
        }

        /// <summary>
        /// The pause panel is turned on as well, as a backdrop for the creator panel.
        /// </summary>
        public void ToggleCreatorPanelOn()
        {
            pausePanel.SetActive(true);
            creatorPanel.SetActive(true);
        }

        public void ToggleCreatorPanelOff()
        {
            creatorPanel.SetActive(false);
        }

        public void ToggleOptionPanelOn()
        {
            LoadVolume();
            pausePanel.SetActive(true);
            optionPanel.SetActive(true);
        }

        /// <summary>
        /// The pause panel stays on after the options close, so play is still paused.
        /// </summary>
        public void ToggleOptionPanelOff()
        {
            LoadVolume();
            pausePanel.SetActive(true);
            optionPanel.SetActive(false);
        }

        public void ToggleCreatorPanel2On()
        {
            pausePanel.SetActive(true);
            creatorPanel2.SetActive(true);
        }
    }
}
