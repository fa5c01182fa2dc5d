/*
 * A signal carrying one string. Item buttons dispatch a product label on it, and store popups turn
 * that label into click events.
 */
using System;
using strange.extensions.signal.impl;

public class ProducteItemClickSingle : Signal<String>
{
}
