/*
 * Rerolls GameData's random properties and then dispatches DressCodesChangeSignal, so anything
 * listening reads values that are already updated.
 */
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.signal.impl;
using UnityEngine;


namespace TabTale.Zenmenia
{
    public class RequestDressCodesCommand : Command
    {

        [Inject] public GameData gameData { get; set; }
        [Inject] public DressCodesChangeSignal dressCodesChangeSignal { get; set; }

        public override void Execute()
        {
            Retain();
            gameData.RandromPropertys();
            dressCodesChangeSignal.Dispatch();
        }
    }
}
