/*
 * Signal with a bool; MainSceneUIControl opens the door on true and closes it on false.
 */
using strange.extensions.signal.impl;

public class CloseOrOpenDoor : Signal<bool>
{
    
}
