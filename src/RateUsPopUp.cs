/// <summary>
/// Asks for a rating; rating marks it used so it is not asked again.
/// </summary>
public class RateUsPopUp : BasePopUp
{
    public void OnRateClick()
    {
        UnlockManager.instance.SetRateused();
        Close();
    }

    public void OnLaterClick()
    {
        Close();
    }
}
