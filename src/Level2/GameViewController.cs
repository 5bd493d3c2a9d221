/*
 * Level-two game view whose start only offers a next-step button that returns to the map and
 * records progress.
 */
using UnityEngine;

namespace Level2
{
    public class GameViewController : BaseGameViewController
    {
        public void StartGame()
        {
            LevelPageManager.Instance.uiController.ShowNextStepBtn(() =>
            {
                Loading.Create("MapPage");
                string switchName = PlayerPrefs.GetString("ChooseType", "1");
                // Raises the lock counter for the chosen type to at least 2, never lowering it;
                // the type key defaults to "1".
                if (PlayerPrefs.GetInt("lockNum" + switchName, 0) < 2)
                {
                    PlayerPrefs.SetInt("lockNum" + switchName, 2);
                    PlayerPrefs.Save();
                }
                AudioManager.Instance.PlaySoundEffect("UI/button_close");
            });
        }

        protected override void OnGameDone()
        {
            base.OnGameDone();
        }

        protected override void OnAllToolsDone()
        {
        }
    }
}
