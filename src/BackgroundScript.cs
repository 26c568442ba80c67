/*
 * Scrolls the background with the main camera's velocity and steps through BackgroundColours as
 * vertical distance builds up, fading the camera colour between them. While playing or after the
 * player dies it spawns pooled clouds above the view in batches for the early colours, and star
 * objects and a single moon for the later ones. Any other game state resets colour progress, moon
 * flag and scroll divisor so the next run starts from the first colour. `camera` here is this
 * object's own Camera, while CS and Manager come from the main camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackgroundScript : MonoBehaviour {
    public Color[] BackgroundColours;
    /// <summary>
    /// Distance Travelled must reach before the next colour begins to fade in.
    /// </summary>
    public float TransitionDistance;
    /// <summary>
    /// Multiplied by elapsed fade time to give the lerp fraction, e.g. 0.5 reaches the target
    /// colour after 2 seconds.
    /// </summary>
    public float TransitionSpeed;
    private float Travelled;
    private bool Transition;
    private int CurrentColour;
    private float LerpedTime;
    public Sprite[] Clouds;
    public ObjectPool m_cloud_pool;
    public GameObject Stars;
    private GameObject StarSpawn;
    public GameObject Moon;
    private bool MoonSpawned;

    /// <summary>
    /// Base upper bound on clouds per batch; extra clouds are added for some colours.
    /// </summary>
    public int MaxBackgroundSpawns = 3;

    /// <summary>
    /// Most recent cloud batch; SpawnClouds waits until none of these is visible before spawning
    /// again.
    /// </summary>
    private List<GameObject> CloudSpawns = new List<GameObject>();

    private Camera Main;
    private GameManager Manager;
    private CameraScript CS;
    /// <summary>
    /// Divisor of camera velocity, so a larger value scrolls the background more slowly.
    /// </summary>
    private float MoveSpeed = 2;

    // Use this for initialization
    private void Start() {
        Main = Camera.main;
        Manager = Main.GetComponent<GameManager>();
        CS = Main.GetComponent<CameraScript>();
        camera.backgroundColor = BackgroundColours[0];
    }

    /// <summary>
    /// Places 1 to 4 clouds (the integer Random.Range excludes its maximum) inside the upper part
    /// of the current view and makes them the tracked batch.
    /// </summary>
    public void SpawnCloudsOnCamera()
    {
        CloudSpawns.Clear();
        for (int i = 0, cloudspawns = Random.Range(1, 5); i < cloudspawns; i++)
        {
            Vector3 cloudpos = camera.ViewportToWorldPoint(new Vector3(Random.Range(0.0f, 1.0f), Random.Range(0.4f, 0.9f), 10));
            CloudSpawns.Add(spawnCloud(cloudpos));
        }
    }

    private void SpawnClouds() {
        // Return early while any tracked cloud is still on screen; null entries are skipped.
        foreach (GameObject obj in CloudSpawns)
        {
            if (obj != null)
            {
                if (!obj.renderer.isVisible)
                {
                    return;
                }
            }
        }

        CloudSpawns.Clear();
        int extra_clouds = 0;

        // Colours 4 and 6 add 5 clouds and colour 5 adds 10, e.g. with MaxBackgroundSpawns 3 at
        // colour 5 the batch holds 0 to 13 clouds.
        if (CurrentColour == 4 || CurrentColour == 6)
        {
            extra_clouds = 5;
        }
        else if (CurrentColour == 5)
        {
            extra_clouds = 10;
        }

        for (int i = 0, cloudspawns = Random.Range(0, MaxBackgroundSpawns + 1 + extra_clouds); i < cloudspawns; i++)
        {
            // Viewport heights 1.2 to 2.5 lie above the visible area, so clouds scroll into view
            // from the top.
            Vector3 cloudpos = camera.ViewportToWorldPoint(new Vector3(Random.Range(0.0f, 1.0f), Random.Range(1.2f, 2.5f), 10));
            CloudSpawns.Add(spawnCloud(cloudpos));
        }
    }

    private GameObject spawnCloud(Vector3 Pos)
    {
        GameObject cloud = m_cloud_pool.getObject();
        // A sprite is picked at random, so Clouds must not be empty.
        cloud.GetComponent<SpriteRenderer>().sprite = Clouds[Random.Range(0, Clouds.Length)];
        cloud.transform.position = Pos;
        cloud.SetActive(true);
        return cloud;
    }

    private void SpawnStars()
    {
        if (StarSpawn != null)
        {
            // A new star object is made only once the previous one has dropped below 30% of the
            // view height.
            if (camera.WorldToViewportPoint(StarSpawn.transform.position).y > 0.3f)
            {
                return;
            }
        }
        StarSpawn = (GameObject)Instantiate(Stars, camera.ViewportToWorldPoint(new Vector3(Random.Range(0.4f, 0.6f), Random.Range(1.8f, 1.9f), 10)), Quaternion.identity);
    }

    // Update is called once per frame
    private void Update()
    {
        if (CS.Moving)
        {
            // Moves by a fraction of the camera's velocity to give a parallax effect.
            transform.position += CS.Vel / MoveSpeed * Time.deltaTime;
            
            if (!Transition)
            {
                // Stops counting at the last colour so CurrentColour never runs past the array.
                if (CurrentColour != BackgroundColours.Length - 1)
                {
                    Travelled += (CS.Vel.y / 1.33f) * Time.deltaTime;
                    if (Travelled >= TransitionDistance)
                    {
                        Transition = true;
                        CurrentColour++;
                        Travelled = 0;
                    }
                }
            }
            if (Transition)
            {
                LerpedTime += Time.deltaTime;
                // Color.Lerp clamps its fraction to 1, so the colour always ends exactly on the
                // target, which ends the fade below.
                camera.backgroundColor = Color.Lerp(BackgroundColours[CurrentColour - 1], BackgroundColours[CurrentColour], TransitionSpeed * LerpedTime);
                if (camera.backgroundColor == BackgroundColours[CurrentColour])
                {
                    Transition = false;
                    LerpedTime = 0;
                }
            }
        }

        if (Manager.m_state != GameState.PLAYING && Manager.m_state != GameState.PLAYER_DIED) {
            CloudSpawns.Clear();
            camera.backgroundColor = BackgroundColours[0];
            CurrentColour = 0;
            Travelled = 0;
            LerpedTime = 0;
            Transition = false;
            MoonSpawned = false;
            MoveSpeed = 1.5f;
        }
        else
        {
            // Below colour 9 clouds spawn, above it stars; at exactly 9 neither does.
            if (CurrentColour < 9)
            {
                SpawnClouds();
            }
            else if (CurrentColour > 9)
            {
                // Raises the divisor once from 1.5 to 15; the check on 1.5 keeps it from being
                // multiplied again each frame.
                if (MoveSpeed == 1.5f)
                {
                    MoveSpeed *= 10;
                }
                SpawnStars();
                // MoonSpawned limits the moon to one per run at colour 12.
                if (CurrentColour == 12 && !MoonSpawned)
                {
                    MoonSpawned = true;
                    Instantiate(Moon, camera.ViewportToWorldPoint(new Vector3(Random.Range(0.0f, 1.0f), 1.5f, 5)), Quaternion.identity);
                }
            }
        }
	}
}
