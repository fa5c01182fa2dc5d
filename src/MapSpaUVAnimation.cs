using UnityEngine;

public class MapSpaUVAnimation : MonoBehaviour {

    public MeshRenderer spaMeshRenderer;
    private float offsetX = 0f;
    public float speed = -5f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // The default -5 lowers the offset by 0.2 per second. From 0 it wraps straight to 1 on the
        // first frame, then scrolls from 1 to 0 every 5 s.
        offsetX += Time.deltaTime / speed;
        if (offsetX > 1)
        {
            offsetX = 0;
        }
        if (offsetX < 0)
        {
            offsetX = 1;
        }
        spaMeshRenderer.material.mainTextureOffset = new Vector2(offsetX, 0);
	}
}
