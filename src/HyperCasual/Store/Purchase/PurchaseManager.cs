namespace HyperCasual.Store.Purchase
{
    /// <summary>
    /// Asks the store's billing whether the player owns a product.
    /// </summary>
    public class PurchaseManager : SettingsObject<PurchaseManager>
    {
        public bool HasProduct(string unityProductId)
        {
            return Device.Billing.Owns(unityProductId);
        }
    }
}
