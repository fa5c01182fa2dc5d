/*
 * Signal carrying a layer mask: None re-enables listening buttons, while other values disable
 * matching ones.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class ForbidButtonUITouchSignal : Signal<ButtonLayerType>{}
}
