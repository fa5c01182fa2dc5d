using TabTale;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Buys the store's items: it hands the purchase to billing, whose promise answers whether
    /// the item was paid for.
    /// </summary>
    public class StoreManager
    {
        [Inject]
        public IBillingService billingService { get; set; }

        public IPromise<BuyItemResult> BuyItem(string pItemId, CurrencyType pCurrency)
        {
            return billingService.BuyItem(pItemId, pCurrency);
        }
    }
}
