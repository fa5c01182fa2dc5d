/*
 * Strange signal that hands listeners the CoverIndex it was dispatched with.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using TabTale.Zenmenia;

public class SelectCoverChangeSignal : Signal<CoverIndex>
{
	
}
