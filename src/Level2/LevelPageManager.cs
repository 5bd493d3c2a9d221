/*
 * Level-two page manager: Awake publishes a static Instance and fetches typed UI and view
 * controllers from the base ones, which the level's game view reaches through Instance. After
 * loading is removed it starts play directly, with no scene lock, by blocking input, activating
 * the view and waiting for its preload.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Level2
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
            string currentLevelName = System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Namespace;
            Debug.Log("currentLevelName: " + currentLevelName);
            // Only the last character of the namespace is parsed, so "Level2" yields 2.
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

            // Both branches call StartGame, so the scene name does not change the outcome.
            if (loadedLevelName == "Level1")
            {
                StartGame();
            }
            else
            {
                StartGame();
            }

        }

        public void StartGame()
        {
            BlockLayer.Show("BlockLayer2");

            gameViewController.gameObject.SetActive(true);

            // When preload finishes the block layer is lifted, the UI coroutine starts and the
            // view's StartGame shows the next-step button.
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
