// Stand-in for the publisher's SDK billing: there is no store, so every purchase answers unpaid,
// a restore restores nothing and no price is known. Only a test's own call
// (BillingService.CompleteTestPurchase) marks a product bought.
using System;
using System.Collections.Generic;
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

        [Inject]
        internal IAPPurchaseDoneSignal purchaseDoneSignal { get; set; }

        [Inject]
        internal PurchasesRestoredSignal purchasesRestoredSignal { get; set; }

        /// <summary>The service is up; it answers every purchase, unpaid.</summary>
        public bool IsInitialised { get { return true; } }

        public bool IsPurchased(string iapId) { return iapId != null && m_Purchased.Contains(iapId); }

        /// <summary>No store answers, so no price is known.</summary>
        public string GetLocalizedPriceString(string iapId) { return string.Empty; }

        public IPromise<BuyItemResult> BuyItem(string itemId, CurrencyType currency)
        {
            Debug.Log("Billing: purchase of " + itemId + " (" + ConfigDB.IAPIdOf(itemId) + ") not paid");
            purchaseDoneSignal?.Dispatch(new PurchaseIAPResult(PurchaseIAP.Cancelled));
            var promise = new Promise<BuyItemResult>();
            promise.Resolve(new BuyItemResult(BuyItemResultCode.Cancelled));
            return promise;
        }

        /// <summary>For tests only: marks the product bought and reports the purchase done.</summary>
        public void CompleteTestPurchase(string iapId)
        {
            m_Purchased.Add(iapId);
            Debug.Log("Billing: test purchase of " + iapId);
            purchaseDoneSignal?.Dispatch(new PurchaseIAPResult(PurchaseIAP.Success));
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
