/*
 * Plays a list of splash screens one after another when the game enters the SPLASHSCREEN state.
 * Each screen is activated, gets a random background colour on bgCamera, plays its sound and
 * schedules the next step after displayTime. A touch that ends moves on early. NextSplashScreen
 * handles both paths: it hides the current screen and its pending timer, then either shows the
 * next screen or, after the last one, hides the container and switches the state to INITMENU.
 */
using System.Collections;
using UnityEngine;

public class SplashScreenDef : MonoBehaviour
{
    private GameObject mContainer;

    public Camera bgCamera;
    public float displayTime;
    public System.Collections.Generic.List<SplashScreen> splashScreens = new System.Collections.Generic.List<SplashScreen>();

    private bool isDisplayingSplashScreen;

    /// <summary>
    /// A value of -1 means no screen is shown yet, so the first NextSplashScreen call has nothing
    /// to hide.
    /// </summary>
    private int currentSplashScreenIndex = -1;
    
    /// <summary>
    /// Holds the timed action for the current screen. It is replaced each time a screen is shown.
    /// </summary>
    private TimeManager.Action splashScreenDisplay;

    #region shared

    private void Awake()
    {
        mContainer = transform.GetChild(0).gameObject;
    }

    private void OnEnable()
    {
        GameStateManager.onStateChanged += HandleStateChanged;
    }

    private void OnDisable()
    {
        GameStateManager.onStateChanged -= HandleStateChanged;
    }

    /* LOOP */

    private void Update()
    {
        if (isDisplayingSplashScreen)
        {
            // Every touch that ends this frame advances one screen, so two fingers lifting
            // together skip two screens; once the last screen is hidden the rest are ignored.
            for (var i = 0; i < Input.touchCount && isDisplayingSplashScreen; i++)
            {
                if (Input.GetTouch(i).phase == TouchPhase.Ended)
                {
                    NextSplashScreen();
                }
            }
        }
    }

    private void HandleStateChanged(GameStateManager.GameState enteredState, GameStateManager.GameState prevState)
    {
        switch (enteredState)
        {
            case GameStateManager.GameState.SPLASHSCREEN:
                StartCoroutine(Display());
                break;
        }
    }

    IEnumerator Display()
    {
        // Showing starts at the end of the frame in which the state changed.
        yield return new WaitForEndOfFrame();

        currentSplashScreenIndex = -1;

        isDisplayingSplashScreen = true;

        mContainer.SetActive(true);

        NextSplashScreen();
    }

    private void NextSplashScreen()
    {
        // The current screen's timed action is killed before that screen is hidden and the index
        // moves on.
        if (currentSplashScreenIndex >= 0)
        {
            splashScreenDisplay.Kill(false);
            var go = splashScreens[currentSplashScreenIndex];
            go.gameObject.SetActive(false);
        }

        currentSplashScreenIndex++;

        if (currentSplashScreenIndex < splashScreens.Count)
        {
            var go = splashScreens[currentSplashScreenIndex];

            go.gameObject.SetActive(true);
            
            // Each screen needs at least one colour. Integer Random.Range excludes its upper
            // bound, so the index stays within 0..Count-1.
            bgCamera.backgroundColor = go.backgroundColors[Random.Range(0, go.backgroundColors.Count)];
            
            go.sound.PlaySound();
            
            // Schedules the automatic advance after displayTime.
            splashScreenDisplay = TimeManager.DelayedAction(displayTime, () =>
            {
                NextSplashScreen();
            });
        }
        else
        {
            // Reached once the index passes the last screen; for example, with 3 screens this
            // happens when the index becomes 3.
            Hide();
        }
    }

    private void Hide()
    {
        isDisplayingSplashScreen = false;

        mContainer.SetActive(false);

        GameStateManager.SwitchState(GameStateManager.GameState.INITMENU);
    }

    /// <summary>
    /// Serializable so screens, sounds and colours can be set in the inspector.
    /// </summary>
    [System.Serializable]
    public class SplashScreen
    {
        public SoundAssetSo sound;
        public GameObject gameObject;
        public System.Collections.Generic.List<Color> backgroundColors;
    }

    #endregion
}
