/*
 * Moves one ball along a shared path. Each physics step it advances the ball's progress value,
 * tick, and places the ball at the point Board.pathManager returns for that tick. Board creates
 * each ball, calls Init, and steers it through the fields it sets: the static holdon pauses every
 * ball that is not rewinding, frontAheadTick pushes a ball forward, and toback pulls it back. The
 * ball that closes a gap reports through onCascade, and a ball reaching the path's end raises
 * onReachLast.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
    public static bool holdon = false;
	public bool demo = false;

    public int Type = -1;
    public const float AHEAD_SPEED = 9f;
    public static int KIND = 5;
    public static Color[] colors = new Color[] { Color.red, Color.green, Color.white, Color.blue, Color.yellow };
    public float toback = 0f;
    private float speed = 0.03f;
    public bool tryReverse = false;

    public static System.Action onReachLast;
    public static System.Action<Ball> onCascade;
    public float frontAheadTick = 0f;
    public int Seq = -1;
    public Ball prevBall;
    public Ball nextBall;
    public MeshRenderer ballRenderer;
    public Material[] materials;
    public float tick = 0f;
    private bool init = false;
    private Vector3 prevP = Vector3.zero;
    void Start()
    {
    }

    /// <summary>
    /// Board passes BALL_GAP_CONST / BALL_RESPAWN as ballSpeed, so a ball covers one gap per spawn
    /// interval, e.g. 0.012 / 0.7 ≈ 0.017 tick per second.
    /// </summary>
    public void Init(int seq,int type,float ballSpeed,float _tick=0)
    {
        speed = ballSpeed;
        tick = _tick;
        Seq = seq;
        Type = type;
        InvalidateShape();
        init = true;
    }

    private void InvalidateShape()
    {
        // Type indexes materials directly, so it must lie within that array.
        ballRenderer.materials = new Material[] { materials[Type] };
    }

    void Update()
    {
        if(!demo)
            return;

    }

    bool backwards;
    bool checkRewind;


    void FixedUpdate()
    {
		if(demo)
			return;

        //게임 대기중
        if(!tryReverse && holdon)
        {
            return;
        }

        //게임 대기중
        if(Board.stop)
        {
            return;
        }

        if(Seq < 0 || !init)
            return;

        bool is_backward = false;
        if (Seq != -1 && tick <= 1f)
        {

            if (tryReverse || checkRewind)
            {
                // Rewinds five times faster than normal travel. Once toback passes zero the
                // overshoot is added back, so a ball already at its target holds still until Board
                // clears tryReverse.
                float dt = Time.deltaTime * speed * 5f;
                toback -= dt;
                tick -= dt;
                if(toback <= 0f)
                {
                    tick += -toback;
                    toback = 0f;
                }
                is_backward = true;
            }

            if(checkRewind)
            {
                if(toback <= 0f)
                {
                    tryReverse = false;
                    checkRewind = false;
                    // Only a ball set through SetCheckIfReach gets here, and it clears its own
                    // flags before Board tests the rejoined chain.
                    onCascade(this);
                }
            }

            if (frontAheadTick > 0f)
            {
                float dt = Time.deltaTime * Board.BALL_GAP_CONST * 3f;
                frontAheadTick -= dt;
                tick += dt;
                if(frontAheadTick < 0f)
                {
                    // frontAheadTick is negative here, so adding it trims the overshoot and the
                    // total push equals what was requested.
                    tick += frontAheadTick;
                    frontAheadTick = 0f;
                }
            }

            if (!checkRewind && !tryReverse)
                tick += Time.deltaTime * speed;

            // The enclosing block only runs while tick is at most 1, so a ball past the end stops
            // updating after this.
            if(tick >= 1f)
            {
                onReachLast();
            }

            
            Vector3[] poses = Board.pathManager.GetPos(tick);

            if(poses[0] != prevP)
            {
                prevP = poses[0];
                Vector3 f = ballRenderer.transform.localEulerAngles;
				
				// 회전 초기화
				ballRenderer.transform.localEulerAngles = Vector3.zero;
				
				// 현재 회전값 적용
				ballRenderer.transform.localEulerAngles = f;
            }

            // At speed 0.03 this is 2, which DoAngle turns into 200 degrees per second; each axis
            // takes its sign from the quadrant of poses[0].
            float rotSpeed = speed * 2f / 0.03f;
            float rotX = 0f;
            float rotY = 0f;
            if(poses[0].x < 0)
            {
                rotX = rotSpeed;
            }
            if (poses[0].x > 0)
            {
                rotX = -rotSpeed;
            }
            if (poses[0].y < 0)
            {
                rotY = -rotSpeed;
            }
            if (poses[0].y > 0)
            {
                rotY = rotSpeed;
            }

            //돌리기 If문
            if(is_backward)
            {
                DoAngle(-rotX, -rotY);
            }
            else
                DoAngle(rotX, rotY);

            transform.localPosition = poses[1];
        }
    }

    void DoAngle(float px,float py)
    {
        ballRenderer.transform.Rotate(py * 100f * Time.deltaTime, px * 100f * Time.deltaTime, 0);
    }

    //speedup cascade
    public void SetSpeed(float p)
    {
        speed = p;
    }

    //다 줄어들고 나면 체크를 다시 
    public void SetCheckIfReach(float _toback)
    {
        toback = _toback;
        checkRewind = true;
        tryReverse = true;
    }

    public void SetTryReverse(float _toback)
    {
        toback = _toback;
        tryReverse = true;
    }

}
