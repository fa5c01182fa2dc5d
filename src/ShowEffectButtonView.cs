/*
 * Unity component whose write-only ButtonName property loads that Resources path as a Sprite and
 * puts it on every serialized Image, resized natively.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowEffectButtonView : MonoBehaviour {
    [SerializeField]
    Image[] needChangeSprites;

    private string _buttonName;

    public string effectName;

    public string ButtonName
    {
        set
        {
            _buttonName = value;
            Sprite theSP = Resources.Load(_buttonName, typeof(Sprite)) as Sprite;
            // If the load fails, the Images keep their old sprites, though _buttonName still
            // changes.
            if (theSP == null)
            {
                Debug.LogError("---------image url is error-----" + value);
            }
            else
            {
                foreach (Image t in needChangeSprites)
                {
                    t.sprite = theSP;
                    t.SetNativeSize();
                }
            }
        }
    }
}
