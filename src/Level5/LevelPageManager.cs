/*
 * Sets up and starts this level's page: it caches the level's UI and view controllers and exposes
 * itself as a static Instance. After loading, it starts the game either directly or behind the
 * scene lock. The game view is preloaded before its StartGame runs.
 */
using UnityEngine;

namespace Level5
{
	public class LevelPageManager : GamePageManager
	{
		[Space]
		public GameUIController uiController;
		public GameViewController gameViewController;
        public static LevelPageManager Instance;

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
			// Takes the namespace of this class ("Level5") and parses its last character, so only
			// single-digit level numbers are read, here 5.
			string currentLevelName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Namespace;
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
            string currentLevel = Application.loadedLevelName;

            // The first level skips the lock screen; every other scene starts only through
            // ShowSceneLock's callback.
            if (currentLevel == "Level1")
            {
                StartGame();
            }
            else
            {
                ShowSceneLock(currentLevel, () => StartGame());
            }
			
			
		}
		
		public void StartGame()
		{
			BlockLayer.Show("BlockLayer2");
			gameViewController.gameObject.SetActive(true);
			// The handler is attached before StartPreLoad so the preload completion is not missed;
			// it releases input, shows the UI, and starts the view's intro.
			gameViewController.OnPreloaded += () => 
			{
				BlockLayer.Remove(0);
				uiController.StartCoroutine(uiController.ShowUI());
				gameViewController.StartGame();
				
			};
			gameViewController.StartPreLoad();
		}
		
		protected override void OnUnlockContents()
		{
			uiController.UnlockToolsAndDecoras();	//解锁特效与装饰
		}
		
		protected override void OnUnlockLevels()
		{
			uiController.UnlockLevels();	//解锁关卡
		}
	}
}
