/*
 * A touch indicator whose image can be resized until a one-shot zoom-in starts. The zoom grows the
 * image to 1.2 in 0.1s, then hides it, plays every click particle effect, and destroys the whole
 * object 1.2s later.
 */
using UnityEngine;

public class TouchCircleControl : MonoBehaviour
{

    [SerializeField]
    private Vector3 DefaultScale;

    private bool IsZoomIn = false;

    [SerializeField]
    private GameObject mainImage;

    [SerializeField]
    private ParticleSystem[] clickEffects;

    public bool ZoomIn { get { return IsZoomIn; } }

    void Start()
    {
        mainImage.transform.localScale = DefaultScale;
    }

    public void SetScale(float ratio)
    {
        // Once the zoom has started, resizing is ignored so it cannot fight the tween.
        if (IsZoomIn)
        {
            return;
        }
        mainImage.transform.localScale = Vector3.one * ratio;
    }

    public void BeginZoomIn()
    {
        if (IsZoomIn)
        {
            return;
        }
        IsZoomIn = true;

        LeanTween.scale(mainImage, Vector3.one * 1.2f, 0.1f).onComplete = () => {
            mainImage.SetActive(false);

            foreach(ParticleSystem item in clickEffects)
            {
                item.Play();
            }

            Destroy(gameObject, 1.2f);
        };
    }
}
