/// <summary>
/// The purchase popup: buying asks the billing plug-in for the product of its shop type and
/// closes only when paid.
/// </summary>
public class IapPopUp : BasePopUp
{
    public enum IapShopType
    {
        Full_Level,
        All_Content,
    }

    public IapShopType shopType;

    public void OnBuyClick()
    {
        var product = shopType == IapShopType.Full_Level ? UnlockManager.FullVersionProduct : UnlockManager.AllContentProduct;
        PluginManager.Instance.iapPlugin.Purchase(product, paid =>
        {
            if (paid)
            {
                Close();
            }
        });
    }

    public void OnCloseClick()
    {
        Close();
    }
}
