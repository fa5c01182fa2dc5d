// Stand-in for FingerGestures: the gesture and finger event records that the game receives through
// its own signals. They are plain data; the host that recognises a touch fills them in and raises
// them here, to whoever listens.
using System;
using UnityEngine;

/// <summary>Where a drag or pinch is in its course. Finished is another name for Ended, so code
/// that waits for either hears the one end of a gesture.</summary>
public enum ContinuousGesturePhase
{
    Started,
    Updated,
    Ended,
    Finished = Ended
}

public static class FingerGestures
{
    public enum SwipeDirection
    {
        Left,
        Right
    }

    /// <summary>Every gesture recognised.</summary>
    public static event Action<Gesture> OnGestureEvent;

    /// <summary>Every finger touching or leaving the screen.</summary>
    public static event Action<FingerEvent> OnFingerEvent;

    /// <summary>The host's side: a touch was recognised as this gesture.</summary>
    public static void Raise(Gesture gesture) { OnGestureEvent?.Invoke(gesture); }

    /// <summary>The host's side: a finger touched or left the screen.</summary>
    public static void Raise(FingerEvent fingerEvent) { OnFingerEvent?.Invoke(fingerEvent); }
}

/// <summary>Any recognised gesture.</summary>
public abstract class Gesture { }

/// <summary>A gesture that lasts over several frames: it starts, updates and ends.</summary>
public abstract class ContinuousGesture : Gesture
{
    public ContinuousGesturePhase Phase { get; set; }
}

/// <summary>A one-finger drag, in screen pixels.</summary>
public class DragGesture : ContinuousGesture
{
    /// <summary>Where the finger is now.</summary>
    public Vector2 Position { get; set; }

    /// <summary>How far the finger moved since the last update.</summary>
    public Vector2 DeltaMove { get; set; }

    /// <summary>How far the finger moved since the drag started.</summary>
    public Vector2 TotalMove { get; set; }
}

/// <summary>A two-finger pinch.</summary>
public class PinchGesture : ContinuousGesture
{
    /// <summary>How much the gap between the fingers changed since the last update (negative: closing).</summary>
    public float Delta { get; set; }
}

public class SwipeGesture : Gesture
{
    public FingerGestures.SwipeDirection Direction { get; set; }
}

public class TapGesture : Gesture { }

/// <summary>A finger touching or leaving the screen.</summary>
public abstract class FingerEvent { }

public class FingerDownEvent : FingerEvent { }

public class FingerUpEvent : FingerEvent { }
