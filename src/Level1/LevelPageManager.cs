/*
 * Runs the first level's page: Awake publishes a static Instance and gets typed UI and view
 * controllers from the base ones. Once loading is removed, play starts at once in the "Level1"
 * scene and otherwise only after the scene lock's callback. Starting play blocks input, activates
 * the game view and waits for its preload before showing the UI and starting the game, while the
 * unlock hooks pass on to the UI controller.
 */
using UnityEngine;

namespace Level1
{
    public class LevelPageManager : GamePageManager
    {
        public static LevelPageManager Instance;
        [Space]
        public GameUIController uiController;
        public GameViewController gameViewController;

        protected override void Awake()
        {
            base.Awake();

            Instance = this;
            uiController = baseGameUIController.GetComponent<GameUIController>();
            gameViewController = baseGameViewController.GetComponent<GameViewController>();
        }

        protected override void Init()
        {

        }

        protected override int GetLevelIndex()
        {
            // The namespace of the declaring class, here "Level1", supplies the index; only its
            // final character is parsed, so "Level1" yields 1.
            string currentLevelName = System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Namespace;
            Debug.Log("currentLevelName: " + currentLevelName);
            int levelIndex = int.Parse(currentLevelName.Substring(currentLevelName.Length - 1, 1));
            return levelIndex;
        }

        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }

        protected override void OnLoadingRemoved()
        {
            base.OnLoadingRemoved();
            base.OnLoadingRemoved();

            string loadedLevelName = Application.loadedLevelName;

            if (loadedLevelName == "Level1")
            {
                StartGame();
            }
            else
            {
                ShowSceneLock(loadedLevelName, () =>
                {
                    StartGame();
                });
            }

        }

        public void StartGame()
        {
            BlockLayer.Show("BlockLayer2");

            gameViewController.gameObject.SetActive(true);
            // Subscribed before StartPreLoad so the handler is in place; += adds another handler
            // on each StartGame call.
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove();
                uiController.StartCoroutine(uiController.ShowUI(0.5f));
                gameViewController.StartGame();
            };
            gameViewController.StartPreLoad();
        }

        protected override void OnUnlockContents()
        {
            uiController.UnlockToolsAndDecoras();
        }

        protected override void OnUnlockLevels()
        {
            uiController.UnlockLevels();
        }

    }
}
