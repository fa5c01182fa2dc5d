// Stand-in for the publisher's SDK small services: the back-button listeners (the host has no back
// button, so the list is only kept), rate-us, the network check (online), the game state
// model, the session-start signal and the UI button interface.
using System.Collections.Generic;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale
{
    public interface IBackButtonListener
    {
        /// <summary>Answers whether the listener handled the press.</summary>
        bool HandleBackButtonPress();
    }

    public interface IBackButtonService
    {
        void AddListener(IBackButtonListener listener);

        void RemoveListener(IBackButtonListener listener);
    }

    public class BackButtonService : IBackButtonService
    {
        readonly List<IBackButtonListener> m_Listeners = new List<IBackButtonListener>();

        public void AddListener(IBackButtonListener listener)
        {
            if (listener != null && !m_Listeners.Contains(listener)) m_Listeners.Add(listener);
        }

        public void RemoveListener(IBackButtonListener listener) { m_Listeners.Remove(listener); }
    }

    public interface IRateUsService { }

    public class RateUsService : IRateUsService
    {
        /// <summary>Set once the player asked never to be asked again.</summary>
        public bool NeverShow { get; set; }
    }

    /// <summary>The device is online as far as the game can tell: the SDK's services that it
    /// reaches (billing and the rest) are the stand-ins here, which answer locally.</summary>
    public class NetworkCheck
    {
        public bool HasInternetConnection() { return true; }

        public void ShowNoConnectionPopup() { Debug.Log("NetworkCheck: no internet connection"); }
    }

    public class GameStateModel { }

    public class PsdkSessionStartSignal : Signal { }

    /// <summary>A view that takes taps.</summary>
    public interface IUIButton : IPointerClickHandler, IPointerDownHandler, IPointerUpHandler { }
}
