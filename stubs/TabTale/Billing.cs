// Stand-in for the publisher's SDK billing: there is no store, so every purchase answers unpaid (a
// second after it was asked, as a store's dialog that is left), a restore restores nothing and no
// price is known. Only a test's own call (BillingService.CompleteTestPurchase) marks a product
// bought, and answers a purchase of it still pending with success.
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale
{
    public enum CurrencyType { AutoDetect }

    public enum BuyItemResultCode { Success, Cancelled }

    public class BuyItemResult
    {
        internal BuyItemResult(BuyItemResultCode code) { resultCode = code; }

        public BuyItemResultCode resultCode { get; private set; }
    }

    public enum PurchaseIAP { Success, Cancelled }

    public class PurchaseIAPResult
    {
        internal PurchaseIAPResult(PurchaseIAP code) { result = code; }

        public PurchaseIAP result { get; private set; }
    }

    public class IAPPurchaseDoneSignal : Signal<PurchaseIAPResult> { }

    /// <summary>Dispatched when a restore ends, with the IAP ids restored.</summary>
    public class PurchasesRestoredSignal : Signal<IList<string>> { }

    public interface IPromise<T>
    {
        /// <summary>Calls back with the result once it is known (at once if it already is).</summary>
        IPromise<T> Done(Action<T> onResolved);
    }

    internal sealed class Promise<T> : IPromise<T>
    {
        readonly List<Action<T>> m_Waiting = new List<Action<T>>();
        bool m_Resolved;
        T m_Value;

        public IPromise<T> Done(Action<T> onResolved)
        {
            if (onResolved == null) return this;
            if (m_Resolved) onResolved(m_Value);
            else m_Waiting.Add(onResolved);
            return this;
        }

        internal void Resolve(T value)
        {
            if (m_Resolved) return;
            m_Resolved = true;
            m_Value = value;
            foreach (Action<T> callback in m_Waiting.ToArray()) callback(value);
            m_Waiting.Clear();
        }
    }

    public interface IBillingService
    {
        bool IsInitialised { get; }

        bool IsPurchased(string iapId);

        string GetLocalizedPriceString(string iapId);

        /// <summary>Buys the item (an item config id); the answer comes through the promise.</summary>
        IPromise<BuyItemResult> BuyItem(string itemId, CurrencyType currency);
    }

    public class BillingService : IBillingService
    {
        readonly HashSet<string> m_Purchased = new HashSet<string>();
        readonly List<KeyValuePair<string, Promise<BuyItemResult>>> m_Pending = new List<KeyValuePair<string, Promise<BuyItemResult>>>();

        [Inject]
        internal IAPPurchaseDoneSignal purchaseDoneSignal { get; set; }

        [Inject]
        internal PurchasesRestoredSignal purchasesRestoredSignal { get; set; }

        /// <summary>The service is up; it answers every purchase, unpaid.</summary>
        public bool IsInitialised { get { return true; } }

        public bool IsPurchased(string iapId) { return iapId != null && m_Purchased.Contains(iapId); }

        /// <summary>No store answers, so no price is known.</summary>
        public string GetLocalizedPriceString(string iapId) { return string.Empty; }

        /// <summary>The purchase is pending for a second; then, unless a test's call has paid it,
        /// it answers not paid.</summary>
        public IPromise<BuyItemResult> BuyItem(string itemId, CurrencyType currency)
        {
            string iapId = ConfigDB.IAPIdOf(itemId) ?? itemId;
            Debug.Log("Billing: purchase of " + itemId + " (" + iapId + ") pending");
            var purchase = new KeyValuePair<string, Promise<BuyItemResult>>(iapId, new Promise<BuyItemResult>());
            m_Pending.Add(purchase);
            Engine.After(1f, () =>
            {
                if (!m_Pending.Remove(purchase)) return;
                Debug.Log("Billing: purchase of " + itemId + " (" + iapId + ") not paid");
                purchaseDoneSignal?.Dispatch(new PurchaseIAPResult(PurchaseIAP.Cancelled));
                purchase.Value.Resolve(new BuyItemResult(BuyItemResultCode.Cancelled));
            });
            return purchase.Value;
        }

        /// <summary>For tests only: marks the product bought and reports the purchase done; a
        /// purchase of it still pending answers success.</summary>
        public void CompleteTestPurchase(string iapId)
        {
            m_Purchased.Add(iapId);
            Debug.Log("Billing: test purchase of " + iapId);
            purchaseDoneSignal?.Dispatch(new PurchaseIAPResult(PurchaseIAP.Success));
            foreach (var purchase in m_Pending.Where(p => p.Key == iapId).ToArray())
            {
                m_Pending.Remove(purchase);
                purchase.Value.Resolve(new BuyItemResult(BuyItemResultCode.Success));
            }
        }

        internal void RestorePurchases()
        {
            Debug.Log("Billing: restore found no purchases");
            purchasesRestoredSignal?.Dispatch(new List<string>());
        }
    }

    /// <summary>The store's restore button: asks billing to restore purchases.</summary>
    public class RestoreButtonView : GameView
    {
        [Inject]
        internal IBillingService billingService { get; set; }

        public void OnClick()
        {
            var billing = billingService as BillingService;
            if (billing != null) billing.RestorePurchases();
            else Debug.LogWarning("RestoreButtonView: no billing service");
        }
    }
}
