using UnityEngine;

/// <summary>
/// After a level: gives the next present (one per play level), then goes back to the map.
/// </summary>
public class PresentPopupController : BasePopUp
{
    public const int PresentCount = 5;

    /// <summary>One object per present, shown when it is given.</summary>
    public GameObject[] presents;

    public static bool AllPresentGot
    {
        get { return PlayerPrefs.GetInt("PresentGot", 0) >= PresentCount; }
    }

    protected override void OnStart()
    {
        int index = PlayerPrefs.GetInt("PresentGot", 0);
        presents[index].SetActive(true);
        PlayerPrefs.SetInt("PresentGot", index + 1);
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
    }

    public void OnOkClick()
    {
        Close();
    }

    protected override void OnClose()
    {
        Loading.Create("MapPage", 0.5f);
    }
}
