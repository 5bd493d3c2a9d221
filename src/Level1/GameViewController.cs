using UnityEngine;

namespace Level1
{
    /// <summary>
    /// Level 1 play area: taps eat the candy (EatCotton), and once it is eaten the next-step button
    /// leads back to the map.
    /// </summary>
    public class GameViewController : BaseGameViewController
    {
        /// <summary>
        /// The candy waits, disabled, on this level until the game starts.
        /// </summary>
        public void StartGame()
        {
            EatCotton eatCotton = GetComponentInChildren<EatCotton>(true);
            eatCotton.gameObject.SetActive(true);
            eatCotton.enabled = true;
        }

        public void Eating(RenderTexturePainter painter)
        {
            painter.ClearCanvas();

            LevelPageManager.Instance.quanpingParticle.transform.position = Vector3.zero;
            LevelPageManager.Instance.quanpingParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");

            BlockLayer.Show("BlockLayer2");
            // Run by the page, which stays active when EatCotton switches its object off right after
            // this call.
            LevelPageManager.Instance.StartCoroutine(DelayCallBack(1f, () =>
            {
                BlockLayer.Remove(0);
                LevelPageManager.Instance.uiController.ShowNextStepBtn(() =>
                {
                    Loading.Create("MapPage");
                    // The first level unlocks level 1 of the chosen type when the saved count is
                    // lower.
                    string switchName = PlayerPrefs.GetString("ChooseType", "1");
                    if (PlayerPrefs.GetInt("lockNum" + switchName, 0) < 1)
                    {
                        PlayerPrefs.SetInt("lockNum" + switchName, 1);
                        PlayerPrefs.Save();
                    }
                    AudioManager.Instance.PlaySoundEffect("UI/button_close");
                });
            }));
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
