/*
 * Signal carrying a string and a GameDressGroup; it adds no members.
 */
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale.Zenmenia
{
    public class RequestAddClothGroupSignal : Signal<string, GameDressGroup>
    {
         
    }

}
