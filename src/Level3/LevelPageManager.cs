/*
 * Starts this level's gameplay once loading has finished. Awake publishes the instance and fetches
 * the concrete UI and view controllers from the base class's references. After the loading screen
 * goes away, play starts either directly or through the scene lock. StartGame blocks input while
 * the view preloads, then reveals the UI and begins play. Unlock callbacks are passed on to the UI
 * controller.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Level3
{
    public class LevelPageManager : GamePageManager
    {
        /// <summary>
        /// Set in Awake, so other scripts reach uiController and the particles through it.
        /// </summary>
        public static LevelPageManager Instance;

        [Space]
        public GameUIController uiController;

        public GameViewController gameViewController;

        protected override void Awake ()
        {
            base.Awake ();
            Instance = this;
            uiController = baseGameUIController.GetComponent<GameUIController> ();
            gameViewController = baseGameViewController.GetComponent<GameViewController> ();
        }

        protected override void Init ()
        {
        }

        protected override int GetLevelIndex ()
        {
            string currentLevelName = System.Reflection.MethodBase.GetCurrentMethod ().DeclaringType.Namespace;

            Debug.Log ("currentLevelName: " + currentLevelName);
            // The level number is the namespace's last character, so Level3 gives 3.
            int levelIndex = Int32.Parse (currentLevelName.Substring (currentLevelName.Length - 1, 1));
            return levelIndex;
        }

        protected override void PreLoadComplete ()
        {
            base.PreLoadComplete ();
        }



        protected override void OnLoadingRemoved ()
        {
            base.OnLoadingRemoved ();
            base.OnLoadingRemoved ();

            string showLevelName = Application.loadedLevelName;

            // Only a scene named Level1 starts straight away; any other scene starts from the
            // scene lock's callback.
            if (showLevelName == "Level1") {
                StartGame ();
            } else {
                ShowSceneLock (showLevelName, () => {
                    StartGame ();
                });
            }
        }

        public void StartGame ()
        {
            BlockLayer.Show ("BlockLayer2");

            gameViewController.gameObject.SetActive (true);
            // The handler is attached before StartPreLoad runs, so it is in place when OnPreloaded
            // is raised; it lifts the block layer, shows the UI after 0.5 s and starts the view.
            gameViewController.OnPreloaded += () => {
                BlockLayer.Remove (0.0f);
                uiController.StartCoroutine (uiController.ShowUI (0.5f));
                gameViewController.StartGame ();
            };
            gameViewController.StartPreLoad ();
        }

        protected override void OnUnlockContents ()
        {
            uiController.UnlockToolsAndDecoras ();
        }

        protected override void OnUnlockLevels ()
        {
            uiController.UnlockLevels ();
        }
    }
}
