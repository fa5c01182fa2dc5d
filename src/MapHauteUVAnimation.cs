/*
 * Scrolls the texture of one of two meshes vertically, switching to the other mesh each time the
 * offset wraps. The mesh that is not scrolling keeps its last offset.
 */
using UnityEngine;

public class MapHauteUVAnimation : MonoBehaviour {

    public MeshRenderer MeshFirst;
    public MeshRenderer MeshSecond;
    private float offsetY = 0f;
    public float speed = 3f;
    bool isPlayMeshFirst = true;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // The offset rises by 1/speed per second, so with speed 3 one full cycle takes 3 seconds.
        offsetY += Time.deltaTime / speed;
        if (offsetY > 1)
        {
            offsetY = 0;
            isPlayMeshFirst = !isPlayMeshFirst;
        }
        // A negative speed makes the offset fall instead; it then wraps from 0 to 1 and also
        // switches meshes.
        if (offsetY < 0)
        {
            offsetY = 1;
            isPlayMeshFirst = !isPlayMeshFirst;
        }
        if (isPlayMeshFirst)
        {
            MeshFirst.material.mainTextureOffset = new Vector2(0, offsetY);
        }
        else
        {
            MeshSecond.material.mainTextureOffset = new Vector2(0, offsetY);
        }
	}
}
