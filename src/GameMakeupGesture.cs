/*
 * Shows a gesture image that tweens toward a target position while swapping through the texMar
 * textures as sprites, one per second, and then jumps back to the position recorded in Start.
 * showGesture starts the coroutine and keeps its handle, so stopC can stop it and hide the image.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
public class GameMakeupGesture : MonoBehaviour {

    public Texture[] texMar;
    /// <summary>
    /// Recorded in Start; each pass of the gesture puts the object back here.
    /// </summary>
    private Vector3 startPos;
    int i = 0;
    private Coroutine gestureRoutine;

    // Use this for initialization
    void Start () 
    {
        startPos = gameObject.transform.position;
    }

    public void showGesture(Vector3 endPos)
    {
        transform.GetComponent<Image>().enabled = true;
        gestureRoutine = StartCoroutine(gesture(endPos));
    }

    public void stopC()
    {
        if (gestureRoutine != null)
        {
            StopCoroutine(gestureRoutine);
            gestureRoutine = null;
        }
        transform.GetComponent<Image>().enabled = false;
    }
	
    //做完彩绘展示闪闪动作
    IEnumerator gesture(Vector3 Pos)
    {
        transform.GetComponent<Image>().enabled = true;

        while (i < 3)
        {

            Image ges = transform.GetComponent<Image>();
            LeanTween.move(gameObject, Pos, 1f);

            foreach (var image in texMar)
            {
                // Uses the bottom-left 152 by 183 pixel region of each texture, with the pivot at
                // its bottom-left corner.
                ges.sprite = Sprite.Create((Texture2D)image, new Rect(0.0f, 0.0f, 152, 183), new Vector2(0, 0));
                ges.SetNativeSize();
                yield return new WaitForSeconds(1f);
            }

            transform.position = startPos;
        }     
    }

}
