/*
 * Parameterless signal dispatched by GameTermsOfUseButtonView on a permitted click.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class TermsOfUseSignal : Signal {}
}
