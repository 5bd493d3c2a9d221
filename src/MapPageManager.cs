/*
 * Manages the map page: it runs the view and UI intros after loading and may ask for a rating. The
 * rating prompt appears only when the shared "play_lv_times" counter, raised by finished levels,
 * is exactly 3.
 */
using UnityEngine;
using DG.Tweening;

public class MapPageManager : GamePageManager
{
	[Space]
	public MapPageViewController viewController;
	public MapUIController uiController;
	public static MapPageManager Instance;
	
	protected override void Awake()
	{
		Instance = this;
	}
	
	protected override void Init()
	{

		viewController.Init();
		uiController.Init();
	}
	
	protected override void PreLoadComplete()
	{
		base.PreLoadComplete();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();

	}
	
	protected override void OnLoadingRemoved()
	{
		viewController.StartCoroutine(viewController.ShowAnim());
		uiController.StartCoroutine(uiController.ShowUI());
        rateus();
	}

    public int GetPlayLvTimes()
    {
        return PlayerPrefs.GetInt("play_lv_times", 0);
    }

    public void ResetPlayLvTimes()
    {
        PlayerPrefs.SetInt("play_lv_times", 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The popup appears only at exactly 3; resetting to 0 makes it recur after three more
    /// completed levels.
    /// </summary>
    public void rateus()
    {


        int playTimes = GetPlayLvTimes();

        if (playTimes == 3)
        {
            BasePopUp.Show<RateUsPopUp>("RateUsPopUp");
            ResetPlayLvTimes();
        }

    }
}
