/*
 * Parameterless signal that GameForParentButtonView dispatches on a permitted click.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class GameForParentSignal : Signal {}
}
