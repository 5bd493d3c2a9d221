namespace Level2
{
    /// <summary>
    /// Level 2 play area; StartGame runs once preloading completes.
    /// </summary>
    public class GameViewController : BaseGameViewController
    {
        public void StartGame()
        {
            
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
