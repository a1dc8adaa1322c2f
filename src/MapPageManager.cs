/*
 * Sets up the map's view and UI, and starts their entry animations when loading is removed. It
 * asks for a rating when the completed-level count is a positive multiple of three (3, 6, 9 and so
 * on) and rating has not yet been used.
 */
using UnityEngine;

public class MapPageManager : GamePageManager {

	public static MapPageManager Instance;

	[Space]
	public MapPageViewController viewController;
	public MapUIController uiController;
	

    void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
		viewController.Init();
		uiController.Init();
    }

    protected override void OnLoadingRemoved()
    {
		viewController.StartCoroutine(viewController.ShowAnim());
		uiController.StartCoroutine(uiController.ShowUI());

		int lvCompleteCount = UnlockManager.instance.GetLvCompleteCount();

		if(lvCompleteCount > 0 && lvCompleteCount % 3 == 0 && !UnlockManager.instance.GetRateused())
		{
			BasePopUp.Show<RateUsPopUp>("RateUsPopUp");
		}
    }
}
