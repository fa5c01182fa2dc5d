using UnityEngine;

/// <summary>
/// The in-house helpers that set one coordinate of a transform.
/// </summary>
public static class CCPosition
{
    public static void SetLocal_X(Transform pTransform, float pX)
    {
        Vector3 pPosition = pTransform.localPosition;
        pPosition.x = pX;
        pTransform.localPosition = pPosition;
    }

    public static void SetLocal_Y(this Transform pTransform, float pY)
    {
        Vector3 pPosition = pTransform.localPosition;
        pPosition.y = pY;
        pTransform.localPosition = pPosition;
    }
}
