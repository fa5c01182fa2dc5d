// Stand-in for the publisher's SDK base view: a StrangeIoC view that, once registered with the
// context, runs OnRegister then AddListeners, and on destroy RemoveListeners then OnUnRegister.
using strange.extensions.mediation.impl;

namespace TabTale
{
    public class GameView : View
    {
        protected virtual void OnRegister() { }

        protected virtual void OnUnRegister() { }

        protected virtual void AddListeners() { }

        protected virtual void RemoveListeners() { }

        internal override void Registered()
        {
            OnRegister();
            AddListeners();
        }

        internal override void Removed()
        {
            RemoveListeners();
            OnUnRegister();
        }
    }
}
