/*
 * Flies an eagle decoration across the map in an endless loop. Init takes an instance from the
 * cache, parents it to the MapLayer, resets its fields, stops old coroutines, starts the idle
 * animation and sound loop, then starts the first flight. Each flight places the eagle just
 * outside a map edge and turns its body toward a destination beyond the far side. It waits about
 * five seconds, glides there in eagleFlyTime seconds, then starts the next flight. A separate loop
 * sometimes plays the eagle cry while the eagle is inside a fixed area.
 */
using UnityEngine;
using System.Collections;

public class Eagle : MonoBehaviour
{

    public AudioClip SFX_map_eagle;
    public MapLayer mapLayer;
    /// <summary>
    /// Init sets x and y to 240. Start points sit this far outside the edge, and destinations are
    /// pushed out by twice these values.
    /// </summary>
    public float x;
    public float y;
    private int eagleFlyTime = 30;
    private int zMapEagle = -100;

    public static GameObject Init(MapLayer mapLayerIn, float z)
    {
        GameObject eagle = CacheManager.GetThis().GetFromCache("Eagle", "Map");
        eagle.transform.parent = mapLayerIn.transform;
        eagle.transform.localPosition = new Vector3(0, 0, z);
        eagle.GetComponent<Eagle>().mapLayer = mapLayerIn;
        eagle.GetComponent<Eagle>().x = 240;
        eagle.GetComponent<Eagle>().y = 240;
        // The cached object may be reused, so its old flight and sound coroutines are stopped
        // before new ones start and cannot run twice.
        eagle.GetComponent<Eagle>().StopAllCoroutines();
        eagle.GetComponent<Eagle>().DoScaling();
        eagle.GetComponent<Eagle>().RepositionOnMapEdge();

        return eagle;
    }

    private void UpdateRotationAndFlip(Vector3 origin, Vector3 destination)
    {
        Transform eagleBody = transform.Find("image");

        var angle = 110f;

        // The body is mirrored for leftward flight. Equal x counts as rightward.
        if (origin.x > destination.x)
        {
            eagleBody.localScale = new Vector3(-1, 1, 1);
        }
        else if (origin.x <= destination.x)
        {
            eagleBody.localScale = new Vector3(1, 1, 1);
        }

        // The radian angle from the utility is turned into degrees, offset by 110, and applied
        // about Vector3.back (the -z axis).
        eagleBody.eulerAngles = Vector3.back * ((Mathf.Rad2Deg * Utils.calcAngleWithPoints(destination.x, destination.y, origin.x, origin.y)) + angle);
    }

    private void RepositionOnMapEdge()
    {
        StartCoroutine(RepositionOnMapEdgeIE());
    }

    private IEnumerator RepositionOnMapEdgeIE()
    {

        MapLayer.MapEdge edge = (MapLayer.MapEdge)Random.Range(0, 1);
        Vector3 newPosition = Vector3.zero;
        // randA is at most 0.5, so a start on the left or right edge lies in the lower half of the
        // map height.
        float randA = Random.Range(0f,0.5f);

        switch (edge) {

            case MapLayer.MapEdge.Left:
                newPosition = new Vector3(0 - x, Random.Range(0, randA * mapLayer.mapHeight));
                break;
            case MapLayer.MapEdge.Right:
                newPosition = new Vector3(mapLayer.mapWidth + x, Random.Range(0, randA * mapLayer.mapHeight));
                break;
            case MapLayer.MapEdge.Bottom:
                newPosition = new Vector3(Random.Range(0, mapLayer.mapWidth), 0 - y);
                break;
        }

        newPosition.z = transform.position.z;
        transform.position = newPosition;

        // Destinations on the side edges use 0.5 to 1 of the map height. For example, mapHeight
        // 4096 and randA 0.75 give y 3072, and the left case then adds 480.
        randA = Random.Range(0.5f, 1f);
        Vector3 destination = Vector3.zero;

        switch (edge)
        {

            case MapLayer.MapEdge.Left:
                destination = new Vector3(mapLayer.mapWidth, randA * mapLayer.mapHeight);
                destination += (new Vector3(x, y) * 2);
                break;
            case MapLayer.MapEdge.Right:
                destination = new Vector3(0, randA * mapLayer.mapHeight);
                destination -= (new Vector3(x, y) * 2);
                break;
            case MapLayer.MapEdge.Bottom:
                // A bottom start in the left half aims at the right half of the width, and a start
                // in the right half aims at the left half, so the eagle crosses diagonally.
                if (newPosition.x < (mapLayer.mapWidth * 0.5))
                {
                    randA = Random.Range(0.5f, 1f);
                }
                else
                {
                    randA = Random.Range(0.0f, 0.5f);
                }
                destination = new Vector3(randA * mapLayer.mapWidth, mapLayer.mapHeight);
                destination += (new Vector3(x, y) * 2);
                break;
        }
        UpdateRotationAndFlip(newPosition, destination);

        // The int Random.Range(0, 5) gives 0 to 4, so the delay is 5.0 to 5.4 seconds.
        float delayTime = 5 + ((Random.Range(0, 5)) / 10f);

        yield return new WaitForSeconds(delayTime);

        // Yielding the nested coroutine waits for the whole glide before the next flight is
        // scheduled.
        yield return StartCoroutine(
            MoveTo.Run(transform, eagleFlyTime, new Vector3(destination.x, destination.y, transform.position.z), MoveTo.Movement.Lineal));

        // This starts a fresh coroutine instead of looping, and the current one then ends.
        RepositionOnMapEdge();
    }

    private IEnumerator TryPlayEagleSound()
    {
        while (true)
        {
            yield return new WaitForSeconds(4f);
            float maxRand = 32767;
            float eagleX = transform.position.x;
            float eagleY = transform.position.y;
            if (eagleX > 0 && eagleX < 3584 && eagleY > 0 && eagleY < 4096)
            {
                float rand = Random.Range(0, maxRand);
                // Every 4 seconds a value in [0, 32767) is drawn, and one below a quarter of that
                // range plays the cry, a 1 in 4 chance.
                if (rand < maxRand / 4.0f)
                {
                    AudioManager.PlaySound(SFX_map_eagle);
                }
            }
        }
    }

    /**
	 * Activa la animacion idle
	 */
    private void DoScaling()
    {
        transform.Find("image").GetComponent<Animator>().Play("idle");

        StartCoroutine(TryPlayEagleSound());
    }
}
