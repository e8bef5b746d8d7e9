using UnityEngine;

public class Spawner : MonoBehaviour {

    // A random point inside the spawner's own area.
    public Vector3 GetCoinPosition()
    {
        Bounds area = GetComponent<BoxCollider2D>().bounds;
        return new Vector3(Random.Range(area.min.x, area.max.x), Random.Range(area.min.y, area.max.y), 0);
    }
}
