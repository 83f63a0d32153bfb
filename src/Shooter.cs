/*
 * Fires the player's ball. Init places the shooter and loads a shot cloned once from the obj/Ball
 * prefab. OnDrag turns the aim marker, and OnUp launches along that direction. Update moves the
 * shot and asks Board for a collision. A hit calls the static onHit with the struck ball and the
 * shot's type and then reloads; passing SHOT_RANGE also reloads. Nothing moves while Board.stop is
 * set.
 */
using UnityEngine;

public class Shooter : MonoBehaviour
{
    public static System.Action<Ball, int> onHit;
    public static Vector3 shooterPos;
    public const float SHOT_SPEED = 15f;
    public const float SHOT_RANGE = 12f;
    public bool onFire = false;
    public GameObject objAngle;
    public Ball shot;
    private GameObject resBallObj;
    Vector3 direction;

    void Awake()
    {
        resBallObj = Resources.Load("obj/Ball") as GameObject;
    }

    /// <summary>
    /// Stands at shooterPos with a shot loaded; the shot of an earlier game is reused.
    /// </summary>
    public void Init()
    {
        transform.localPosition = shooterPos;
        if (shot == null)
        {
            GameObject ballObj = GameObject.Instantiate(resBallObj);
            ballObj.transform.parent = transform;
            shot = ballObj.GetComponent<Ball>();
        }
        Reload();
        SetAngleActive(true);
    }

    void Reload()
    {
        onFire = false;
        shot.transform.localPosition = Vector3.zero;
        shot.Init(-1, Random.Range(0, Ball.KIND), 0f);
    }

    public void SetAngleActive(bool active)
    {
        objAngle.SetActive(active);
    }

    public void OnDrag(Vector3 p)
    {
        Vector3 d = Direction(p);
        objAngle.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg);
    }

    public void OnUp(Vector3 p)
    {
        OnDrag(p);
        direction = Direction(p).normalized;
        // A release exactly on the shooter gives a zero direction, which leaves the shot unfired.
        onFire = direction != Vector3.zero;
    }

    Vector3 Direction(Vector3 p)
    {
        Vector3 d = p - transform.position;
        return new Vector3(d.x, d.y, 0f);
    }

    void Update()
    {
        if (!onFire || Board.stop)
            return;

        // At 15 units a second the shot moves 0.3 per 0.02-second frame and passes range 12 after
        // 40 frames.
        shot.transform.localPosition += direction * (SHOT_SPEED * Time.deltaTime);
        // Board works in its own space, so the shot's world position is taken relative to the
        // Board's.
        Ball hit = Board.Instance.FindCollidedBall(shot.transform.position - Board.Instance.transform.position);
        if (hit != null)
        {
            onHit(hit, shot.Type);
            Reload();
        }
        else if (shot.transform.localPosition.magnitude > SHOT_RANGE)
        {
            Reload();
        }
    }
}
