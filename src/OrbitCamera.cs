using UnityEngine;

/// <summary>
/// Camera of the legacy prototype: looks at the ball from behind its heading, or from its side in
/// lateral view, at the distance and angle of BallConfigParams; watches the spawn point during a
/// respawn and shakes on hard hits.
/// </summary>
public class OrbitCamera : MonoBehaviour
{
    static OrbitCamera instance;

    [HideInInspector]
    public Camera camera;

    /// <summary>
    /// While set, the camera keeps its height instead of following the ball up and down.
    /// </summary>
    public bool lockVertical;
    public bool lateralView;

    bool watchSpawnPoint;
    float shakeForce;
    float shakeTimeLeft;

    public static OrbitCamera GetInstance()
    {
        if (!instance)
        {
            instance = FindObjectOfType<OrbitCamera>();
        }

        return instance;
    }

    void Awake()
    {
        camera = GetComponent<Camera>();
    }

    /// <summary>
    /// A disabled camera stays where it is.
    /// </summary>
    public void Enable(bool enable)
    {
        enabled = enable;
    }

    /// <summary>
    /// Moves the camera up to force units off its place each frame for time seconds.
    /// </summary>
    public void Shake(float force, float time)
    {
        shakeForce = force;
        shakeTimeLeft = time;
    }

    public void EndLateralView()
    {
        lateralView = false;
    }

    public void CustomBehaviourWatchSpawnPoint()
    {
        watchSpawnPoint = true;
    }

    /// <summary>
    /// Ends every custom behaviour; the camera goes back to the ball at once, whatever the number.
    /// </summary>
    public void CustomBehaviourEndAll(int mode)
    {
        watchSpawnPoint = false;
    }

    void LateUpdate()
    {
        Transform target;
        Vector3 heading;

        if (watchSpawnPoint)
        {
            target = SpawnPointOld.GetGameObject().transform;
            heading = target.forward;
        }
        else
        {
            BallBehaviour ball = BallBehaviour.GetInstance();

            if (ball == null)
            {
                return;
            }

            target = ball.transform;
            heading = ball.heading;
        }

        Vector3 away = lateralView ? Vector3.Cross(heading, Vector3.up) : -heading;
        away.y = 0;
        float angle = BallConfigParams.camAngleVertical * Mathf.Deg2Rad;
        Vector3 position = target.position + (away.normalized * Mathf.Cos(angle) + Vector3.up * Mathf.Sin(angle)) * BallConfigParams.camDistance;

        if (lockVertical)
        {
            position.y = transform.position.y;
        }

        transform.position = position;
        transform.LookAt(target.position);

        if (shakeTimeLeft > 0)
        {
            shakeTimeLeft -= Time.deltaTime;
            transform.position += new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * shakeForce;
        }
    }
}
