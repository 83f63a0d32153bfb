/*
 * Runs a chain-matching game. It spawns typed balls at the start of a path and keeps them in
 * balls, ordered from the front of the chain (index 0, highest tick) to the back, then reacts to
 * hits reported by Shooter. A hit either removes a run of three or more matching balls or inserts
 * the shot ball behind the hit one. After a removal, the balls ahead of the gap roll back, and
 * OnCascade checks the rejoined seam for another match. ResetGame must run before play to pick the
 * level's path and spacing, clear the chain and start a quick fill; once the fill completes,
 * FixedUpdate switches to normal spawning and starts the shooter.
 */
using UnityEngine;
using System.Collections.Generic;

public class Board : MonoBehaviour
{
    bool firstShooterInit;
    BannerManager bannerManager;
    public GameObject[] playObjs;
    public SpriteRenderer bgSpr;
    public Sprite[] bgs;
    /// <summary>
    /// Picks the best-score key used by Score. ResetGame assigns it only in demo mode, so for
    /// normal play it must already hold the level when ResetGame runs.
    /// </summary>
    public static LEVEL_TYPE level_type;
    /// <summary>
    /// Set by OnReachLast at game over. While true, every Ball and this FixedUpdate do nothing and
    /// drag input is ignored, until ResetGame clears it.
    /// </summary>
    public static bool stop = false;
    public bool demo = false;

    public const float NORMAL_RESPAWN = 0.7f;
    /// <summary>
    /// The number of balls spawned quickly at the start; reaching it ends the quick fill and turns
    /// the shooter on.
    /// </summary>
    public static int BALL_OCCUPY_COUNT = 30;
    /// <summary>
    /// Seconds between spawns: ResetGame sets 0.1 for the quick fill, and FixedUpdate restores
    /// NORMAL_RESPAWN once the fill is done.
    /// </summary>
    public static float BALL_RESPAWN = NORMAL_RESPAWN;
    /// <summary>
    /// Tick distance between neighbouring balls, chosen per level in ResetGame: 0.015 demo, 0.012
    /// hard, 0.017 easy and normal.
    /// </summary>
    public static float BALL_GAP_CONST = 0.012f;
    public TextMesh txtScore;
    public Camera cam;
    public Shooter shooter;
    public const float BALL_REACH_DISTANCE = 0.8f;
    /// <summary>
    /// Static, so every Ball reads positions from the path built by the latest ResetGame.
    /// </summary>
    public static PathManager pathManager;
    public Transform[] lanes;
    public Transform[] lanesDemo;
    public Transform[] lanesEasy;
    public Transform[] lanesNormal;
    private GameObject resBallObj;
    private GameObject resScoreTextObj;
    public SpriteRenderer[] levelRenderer;

    /// <summary>
    /// Queue of types still to spawn; GenBall refills it with a run of one or two equal types when
    /// it is empty.
    /// </summary>
    List<int> listNext = new List<int>();
    static bool onLoadBanner = false;
    /// <summary>
    /// Static, so it counts resets for the whole run of the app; ButtonHome sets it back to 1.
    /// </summary>
    static int Round = 0;

    public static Board Instance;
    int score = 0;

    public int Score
    {
        get { return score; }
        set
        {
            score = value;
            // Every assignment, including the reset to 0, goes through the best-score check, which
            // only writes a higher value.
            SetBestScore(level_type, score);
            txtScore.text = "스코어 : " + score;
        }
    }

    public static int GetBestScore(LEVEL_TYPE _level_type) {
        if(_level_type == LEVEL_TYPE.EASY)
            return PlayerPrefs.GetInt("best_easy", 0);
        else if (_level_type == LEVEL_TYPE.NORMAL)
            return PlayerPrefs.GetInt("best_normal", 0);
        else if (_level_type == LEVEL_TYPE.HARD)
            return PlayerPrefs.GetInt("best_hard", 0);

        return 0;
    }

    public static void SetBestScore(LEVEL_TYPE _level_type, int value)
    {
        int best_value = 0;
        if (_level_type == LEVEL_TYPE.EASY)
        {
            best_value = PlayerPrefs.GetInt("best_easy", 0);
            if (value > best_value)
            {
                PlayerPrefs.SetInt("best_easy", value);
                PlayerPrefs.Save();
            }
        }
        else if (_level_type == LEVEL_TYPE.NORMAL)
        {
            best_value = PlayerPrefs.GetInt("best_normal", 0);
            if (value > best_value)
            {
                PlayerPrefs.SetInt("best_normal", value);
                PlayerPrefs.Save();
            }
        }
        else if (_level_type == LEVEL_TYPE.HARD)
        {
            best_value = PlayerPrefs.GetInt("best_hard", 0);
            if (value > best_value)
            {
                PlayerPrefs.SetInt("best_hard", value);
                PlayerPrefs.Save();
            }
        }
    }

    void Awake()
    {
        // The static events are subscribed here. InitBannerManager also runs here, so
        // BannerManager.Instance is set before any ResetGame reaches the ad calls.
        DestroySound.onDestroySound += OnDestroySound;
        resBallObj = Resources.Load("obj/Ball") as GameObject;
        resScoreTextObj = Resources.Load("obj/ScoreText") as GameObject;
        Instance = GetComponent<Board>();
        Shooter.onHit += OnHit;
        Ball.onCascade += OnCascade;
        Ball.onReachLast += OnReachLast;
        bannerManager = GetComponent<BannerManager>();
        bannerManager.InitBannerManager();
    }
    // Use this for initialization
    void Start()
    {

    }

    int seq = 0;

    Vector3 inputPos = Vector3.zero;

    public List<Ball> balls = new List<Ball>();
    public static bool demoTime = false;
    /// <summary>
    /// Compares p with the balls' local positions and returns the nearest one closer than
    /// BALL_REACH_DISTANCE, or null when none is that close.
    /// </summary>
    public Ball FindCollidedBall(Vector3 p)
    {
        float dist = 10f;
        Ball target = null;
        for(int i = 0;i<balls.Count;i++)
        {
            float curDist = Vector3.Distance(balls[i].transform.localPosition, p);
            if(curDist < BALL_REACH_DISTANCE && dist > curDist)
            {
                dist = curDist;
                target = balls[i];
            }
        }

        if(target != null)
        {
            return target;
        }

        return null;
    }

    /// <summary>
    /// The level's gap, shooter position and path are set before the quick fill starts. init is set
    /// last, so FixedUpdate only times spawns once the new path exists.
    /// </summary>
    public void ResetGame()
    {
        firstShooterInit = false;
        Round++;
        // Every third reset requests an interstitial. The first reset (Round 1) skips this and
        // instead creates the banner and the shared interstitial below, because onLoadBanner is
        // static and starts false.
        if(Round % 3 == 0)
        {
            BannerManager.TryRequestInterstitial();
        }
        if (!onLoadBanner)
        {
            BannerManager.RequestBanner();
            BannerManager.RequestInterstitial();
            onLoadBanner = true;
        }

		if(demo)
		{
            level_type = LEVEL_TYPE.DEMO;
			BALL_GAP_CONST = 0.015f;
            levelRenderer[0].enabled = true;
            levelRenderer[1].enabled = false;
            levelRenderer[2].enabled = false;
            levelRenderer[3].enabled = false;
            bgSpr.sprite = bgs[0];
		}
		else
		{
            if (level_type == LEVEL_TYPE.HARD)
            {
                BALL_GAP_CONST = 0.012f;
                levelRenderer[0].enabled = false;
                levelRenderer[1].enabled = true;
                levelRenderer[2].enabled = false;
                levelRenderer[3].enabled = false;
                Shooter.shooterPos = shooterposes[1];
                bgSpr.sprite = bgs[2];
            }
            else if(level_type == LEVEL_TYPE.EASY)
            {
                BALL_GAP_CONST = 0.017f;
                levelRenderer[0].enabled = false;
                levelRenderer[1].enabled = false;
                levelRenderer[2].enabled = true;
                levelRenderer[3].enabled = false;
                Shooter.shooterPos = shooterposes[2];
                bgSpr.sprite = bgs[0];
            }
            else if (level_type == LEVEL_TYPE.NORMAL)
            {
                BALL_GAP_CONST = 0.017f;
                levelRenderer[0].enabled = false;
                levelRenderer[1].enabled = false;
                levelRenderer[2].enabled = false;
                levelRenderer[3].enabled = true;
                Shooter.shooterPos = shooterposes[3];
                bgSpr.sprite = bgs[1];
            }

            for(int i = 0;i<playObjs.Length;i++)
            {
                playObjs[i].SetActive(true);
            }
 		}


        oneconti = 0;
        genCount = 0;
        listNext = new List<int>();
        Combo = 0;
        shooter.SetAngleActive(false);
        // Blocks drag input until the quick fill reaches BALL_OCCUPY_COUNT.
        demoTime = true;
        init = false;
        Score = 0;
        stop = false;
        Ball.holdon = false;
        reversing = false;
        if(balls !=null && balls.Count >0)
        {
            for(int i=0;i<balls.Count;i++)
            {
                if(balls[i]!=null)
                    Destroy(balls[i].gameObject);   
            }
        }
        balls.Clear();

        if (demo)
        {
            pathManager = new PathManager(lanesDemo);
        }
        else if (level_type == LEVEL_TYPE.HARD)
        {
            pathManager = new PathManager(lanes);
        }
        else if (level_type == LEVEL_TYPE.EASY)
        {
            pathManager = new PathManager(lanesEasy);
        }
        else if (level_type == LEVEL_TYPE.NORMAL)
        {
            pathManager = new PathManager(lanesNormal);
        }

        seq = 0;
        tickgenBall = 0f;
        // Quick fill: after the one-second wait, one ball arrives every 0.1 s and moves at
        // BALL_GAP_CONST / 0.1 per second, e.g. 0.12 on hard.
        BALL_RESPAWN = 0.1f;
        waitTick = 0f;
        init = true;
    }

    Vector3[] shooterposes = new Vector3[] { Vector3.zero, new Vector3(-3.28f, -2.59f, 0f), Vector3.zero, new Vector3(2.31f, 0.1f, 0f) };
    float tickgenBall = 0f;
    bool init = false;
    private float waitTick = 0f;
    int oneconti = 0;
    private int Combo = 0;
    List<Paths> paths = new List<Paths>();

    /// <summary>
    /// Creates a ball of the given type directly behind hit, at hit's own tick. It returns hit plus
    /// every ball ahead of it (Seq not above hit's), which the caller can push forward one gap to
    /// make room. InvalidateBallInfo then renumbers the whole list.
    /// </summary>
    List<Ball> InsertBall(Ball hit,int type)
    {
        List<Ball> affectList = new List<Ball>();
        float hittick = hit.tick;
        int hitIdx = -1;
        for(int i = 0;i<balls.Count;i++)
        {
            if (balls[i] != null)
            {
                if (balls[i].Seq > hit.Seq)
                {
                    balls[i].Seq++;
                }
                else if (balls[i].Seq == hit.Seq)
                {
                    hitIdx = i;
                    affectList.Add(balls[i]);
                }
                else
                {
                    affectList.Add(balls[i]);
                }
            }
        }

        GameObject ballObj = GameObject.Instantiate(resBallObj);
        ballObj.transform.parent = transform;
        ballObj.transform.localPosition = pathManager.GetPos(hittick)[1];
        Ball ball = ballObj.GetComponent<Ball>();

        ball.Init(hit.Seq + 1, type, BALL_GAP_CONST / BALL_RESPAWN, hittick);
        balls.Insert(hitIdx + 1, ball);
        InvalidateBallInfo();
        return affectList;
    }

    int genCount = 0;

    /// <summary>
    /// Spawns one ball at tick 0 and appends it to balls, so it becomes the rearmost ball. Its type
    /// comes from the front of listNext, which is refilled when empty.
    /// </summary>
    void GenBall()
    {
        genCount++;
        GameObject ballObj = GameObject.Instantiate(resBallObj);
        ballObj.transform.parent = transform;
        ballObj.transform.localPosition = pathManager.GetPos(0f)[1];
        Ball ball = ballObj.GetComponent<Ball>();

        // Drawn on every call, but only used when listNext is empty.
        int type = Random.Range(0, Ball.KIND);
        if (listNext.Count == 0)
        {
            int remain = 0;
            if (genCount < 400)
            {
                if (genCount < 20 || (genCount > 220 && genCount < 250) || (genCount >= 350 && genCount <= 400))
                {
                    // Random.Range(1, 10) yields 1 to 9, so values 1 and 2 give a single (2 in 9)
                    // and the rest a pair.
                    remain = Random.Range(1, 10);
                    if (remain < 3)
                    {
                        remain = 1;
                    }
                    else
                    {
                        remain = 2;
                    }
                }
                else
                {
                    if (remain < 5)
                    {
                        remain = 1;
                    }
                    else
                    {
                        remain = 2;
                    }
                }
            }
            else if (genCount >= 400 && genCount <= 800)
            {
                if ((genCount > 450 && genCount < 500) || (genCount > 750 && genCount < 800) || (genCount >= 550 && genCount <= 600))
                {
                    remain = Random.Range(1, 10);
                    if (remain < 3)
                    {
                        remain = 1;
                    }
                    else
                    {
                        remain = 2;
                    }
                }
                else
                {
                    if (remain < 5)
                    {
                        remain = 1;
                    }
                    else
                    {
                        remain = 2;
                    }
                }
            }
            else
            {
                // After 800 spawns, a single and a pair are equally likely.
                remain = Random.Range(1, 3);
            }

            if (remain == 1)
            {
                // oneconti counts consecutive singles. Once it reaches a limit that grows with
                // genCount (3 below 300, then 4, 5, 6, and 7 from 900 on), the run is forced to a
                // pair and the count restarts; e.g. at genCount 600 the fifth single in a row
                // becomes a pair.
                oneconti++;
                {
                    if (oneconti >= 3 && genCount < 300)
                    {
                        oneconti = 0;
                        remain = 2;
                    }
                    else if (oneconti >= 4 && genCount < 500)
                    {
                        oneconti = 0;
                        remain = 2;
                    }
                    else if (oneconti >= 5 && genCount < 700)
                    {
                        oneconti = 0;
                        remain = 2;
                    }
                    else if (oneconti >= 6 && genCount < 900)
                    {
                        oneconti = 0;
                        remain = 2;
                    }
                    else if (oneconti >= 7)
                    {
                        oneconti = 0;
                        remain = 2;
                    }
                }
            }
            else
            {
                oneconti = 0;
            }

            for (int i = 0; i < remain; i++)
            {
                listNext.Add(type);
            }
            // The first queued type is used now, so a pair leaves one entry for the next spawn.
            type = listNext[0];
            listNext.RemoveAt(0);
        }
        else
        {
            type = listNext[0];
            listNext.RemoveAt(0);
        }



        // seq++ gives spawn order only; InvalidateBallInfo later overwrites it with the 1-based
        // list position.
        ball.Init(seq++, type, BALL_GAP_CONST / BALL_RESPAWN);
        balls.Add(ball);

        //grid 교체
        if (balls.Count > BALL_OCCUPY_COUNT)
        {
            // During the quick fill the links are left unbuilt; FixedUpdate rebuilds them when the
            // count reaches exactly BALL_OCCUPY_COUNT.
            InvalidateBallInfo();
        }
    }


    /// <summary>
    /// Sets Seq to index + 1 and rebuilds prevBall and nextBall, so index 0 has no prevBall and the
    /// last ball no nextBall. OnHit indexes balls by Seq, so this must run after every insert or
    /// removal.
    /// </summary>
    void InvalidateBallInfo()
    {
        for (int i = 0; i < balls.Count; i++)
        {
            balls[i].Seq = i + 1;

            if (i == 0)
            {
                balls[i].prevBall = null;
                balls[i].nextBall = balls.Count > 1 ? balls[1] : null;
            }
            else if (balls.Count == i + 1)
            {
                balls[i].prevBall = balls[i - 1];
                balls[i].nextBall = null;
            }
            else
            {
                balls[i].prevBall = balls[i - 1];
                balls[i].nextBall = balls[i + 1];
            }
        }
    }


    /// <summary>
    /// Spawning pauses while stopped, while balls are held for a rewind, for one second after a
    /// reset and while reversing.
    /// </summary>
    void FixedUpdate()
    {
        //게임 대기중
        if(stop)
        {
            return;
        }

        if(Ball.holdon)
        {
            return;
        }
        //대기 타임 1초
        waitTick += Time.deltaTime;
        if (waitTick < 1f)
            return;

        if (reversing)
            return;
        if (init)
        {
            tickgenBall += Time.deltaTime;
        }

        if (tickgenBall >= BALL_RESPAWN)
        {
            // Subtracting rather than zeroing carries the surplus time into the next interval, so
            // spawn timing does not drift.
            tickgenBall -= BALL_RESPAWN;
            GenBall();
            if (balls.Count == BALL_OCCUPY_COUNT) //생기는게 다 차고나면 원래대로
            {
                //시작
                demoTime = false;
                // The shooter is initialised once per reset, and never in demo mode.
                if (!demo && !firstShooterInit)
                {
                    firstShooterInit = true;
                    shooter.Init();
                }
                InvalidateBallInfo();
                BALL_RESPAWN = NORMAL_RESPAWN;
                for (int i = 0; i < balls.Count; i++)
                {
                    // Every ball drops to one gap per NORMAL_RESPAWN, e.g. 0.012 / 0.7 ≈ 0.017
                    // tick per second on hard, so spacing stays one gap.
                    balls[i].SetSpeed(BALL_GAP_CONST / BALL_RESPAWN);
                }
            }
        }
    }

    void Update()
    {
		if(demo)
			return;

        // Buttons are matched by GameObject name through a 3D raycast. This runs before the stop
        // check, so Restart still works after game over.
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = cam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 1000f))
            {
                GameObject hitObj = hit.collider.gameObject;
                if(hitObj.name == "Restart")
                {
                    PlayAtFile("click", false);
                    ResetGame();
                    return;
                }
                else if(hitObj.name == "ButtonHome")
                {
                    PlayAtFile("click", false);
                    // With Round at 1, the next two resets make it 2 and then 3, so ResetGame's
                    // own interstitial comes on the second reset after this.
                    Round = 1;
                    BannerManager.TryRequestInterstitial();
                    IntroController.Instance.TryShow();
                }
            }
        }

        //게임 대기중
        if(stop)
        {
            return;
        }
        if(demoTime)
            return;
        if(Input.GetMouseButton(0))
        {
            Vector3 p = cam.ScreenToWorldPoint(Input.mousePosition);
            if(shooter.onFire)
                return;
            shooter.OnDrag(p - inputPos);
        }
        if(Input.GetMouseButtonUp(0))
        {
            Vector3 p = cam.ScreenToWorldPoint(Input.mousePosition);
             if(shooter.onFire)
                return;
            shooter.OnUp(p - inputPos);
        }
        if(Input.GetMouseButtonDown(0))
        {
            inputPos = Vector3.zero;
        }
    }




    /// <summary>
    /// Raised by any ball reaching tick 1; the game stays frozen until Restart calls ResetGame.
    /// </summary>
    void OnReachLast()
    {
        txtScore.text = "게임오버 : "+Score;
        //게임오버
        stop = true;
    }


    public static HashSet<string> soundHash = new HashSet<string>();
    /// <summary>
    /// PlayAtFile blocks a name while it is in soundHash; removing it here lets that sound play
    /// again.
    /// </summary>
    void OnDestroySound(string str)
    {
        soundHash.Remove(str);
    }
    bool reversing = false;
    /// <summary>
    /// Receives the hit ball and the type of the shot ball. If the type matches and hit has at
    /// least one matching neighbour, three or more are in a row, so the run is removed without
    /// inserting the shot ball; e.g. two neighbours score 2 * 3 = 6. Otherwise the shot ball is
    /// inserted and the ball at hit.Seq + 1 is checked for a run.
    /// </summary>
    void OnHit(Ball hit,int type)
    {
        if(hit.Type == type)
        {
            int ccount = CheckContinueCount(hit, false);
            if(ccount >= 1)
            {
                Combo = 0;
                PlayAtFile("Snare2", false);
                ShowScore(hit, "+" + (ccount * (ccount + 1)).ToString());
                Score += ccount * (ccount + 1);
                DestroyConnects(hit);
            }
            else
            {
                List<Ball> affected = InsertBall(hit, type);

                if (hit != null)
                {
                    if (hit.Seq + 1 < balls.Count)
                    {
                        Ball target = balls[hit.Seq + 1];
                        int next_count = CheckContinueCount(target, false);
                        // Two or more matching neighbours plus target make three in a row.
                        if (next_count >= 2)
                        {
                            // Combo counts consecutive scoring insertions and is capped at 10, so
                            // the clip name runs from combo1 to combo10.
                            Combo++;
                            if (Combo > 10)
                                Combo = 10;
                            PlayAtFile("combo" + Combo, false);
                            ShowScore(target, "+" + (next_count * (next_count + 1)).ToString());
                            Score += next_count * (next_count + 1);
                            DestroyConnects(target);
                        }
                        else
                        {
                            Combo = 0;
                            PlayAtFile("Snare2", false);
                            for (int i = 0; i < affected.Count; i++)
                            {
                                // No match: hit and every ball ahead of it move forward one gap,
                                // opening room for the inserted ball.
                                affected[i].frontAheadTick += BALL_GAP_CONST;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // A shot of a different type is always inserted, then checked the same way as above.
            List<Ball> affected = InsertBall(hit, type);

            if (hit != null)
            {
                if (hit.Seq + 1 < balls.Count)
                {
                    Ball target = balls[hit.Seq + 1];
                    int next_count = CheckContinueCount(target, false);
                    if (next_count >= 2)
                    {
                        Combo++;
                        if (Combo > 10)
                            Combo = 10;
                        PlayAtFile("combo" + Combo, false);
                        ShowScore(target, "+" + (next_count * (next_count + 1)).ToString());
                        Score += next_count * (next_count + 1);
                        DestroyConnects(target);
                    }
                    else
                    {
                        Combo = 0;
                        PlayAtFile("Snare2", false);
                        for (int i = 0; i < affected.Count; i++)
                        {
                            affected[i].frontAheadTick += BALL_GAP_CONST;
                        }
                    }
                }
            }
        }



    }
    /// <summary>
    /// Called by the ball just ahead of a removed run once its rewind finishes. It releases holdon
    /// and stops the balls ahead from rewinding any further. It then checks whether the rejoined
    /// chain matches across the seam; a match scores double (e.g. ccount 2 gives 2 * 3 * 2 = 12)
    /// and starts another removal and rewind, otherwise the chain is re-spaced.
    /// </summary>
    void OnCascade(Ball rewound)
    {
        if(reversing)
        {
            reversing = false;
        }
        Ball.holdon = false;
        int start_idx = balls.IndexOf(rewound);
        for (int i = start_idx - 1; i >= 0; i--)
        {
            balls[i].tryReverse = false;
        }

        //앞쪽에 뭉쳐서 
        int ccount = CheckContinueCount(rewound, true);

        if (ccount >= 2)
        {
            Combo++;
            if (Combo > 10)
                Combo = 10;
            PlayAtFile("combo" + Combo, false);
            ShowScore(rewound, "콤보 +" + (ccount * (ccount + 1) * 2).ToString());
            Score += ccount * (ccount + 1) * 2;
            DestroyConnects(rewound);
        }
        else
        {
            OnStable();
        }
    }

    /// <summary>
    /// Re-spaces the chain forward from the rearmost ball, one gap apart; e.g. three balls with the
    /// last at 0.40 and a gap of 0.012 get ticks 0.424, 0.412 and 0.40.
    /// </summary>
    void OnStable()
    {
        float lastTick = balls[balls.Count - 1].tick;
        int count = 1;
        for (int i = balls.Count - 2; i >= 0; i--)
        {
            balls[i].tick = lastTick + count * BALL_GAP_CONST;
            count++;
        }
    }


    void ShowScore(Ball target,string text)
    {
        GameObject scorePopup = GameObject.Instantiate(resScoreTextObj);
        scorePopup.transform.parent = target.transform.parent;
        Vector3 n = target.transform.localPosition;
        scorePopup.transform.localPosition = new Vector3(n.x, n.y, n.z - 1);
        ScoreText comp = scorePopup.GetComponent<ScoreText>();
        comp.Init(text);
    }

    /// <summary>
    /// Counts same-type balls directly ahead (stopcount) and behind (removecount) of hit, not
    /// counting hit itself. For a cascade, a count is returned only if the run crosses the seam
    /// behind hit: e.g. one ahead and one behind returns 2, while two ahead and none behind returns
    /// 0.
    /// </summary>
    int CheckContinueCount(Ball hit,bool checkCascade)
    {
        int hitIndex = balls.IndexOf(hit);
        int continue_count = 0;

        for (int i = hitIndex - 1; i >= 0; i--)
        {
            Ball check = balls[i];
            if (check.Type == hit.Type)
            {
                continue_count++;
            }
            else
            {
                break;
            }
        }

        int stopcount = continue_count;
        int removecount = 0;

        for (int i = hitIndex + 1; i < balls.Count; i++)
        {
            Ball check = balls[i];
            if (check.Type == hit.Type)
            {
                continue_count++;
                removecount++;
            }
            else
            {
                break;
            }
        }

        if(checkCascade)
        {
            if (stopcount == 0 && removecount >= 2)
            {
                return continue_count;
            }
            else if (stopcount != 0 && stopcount + removecount >= 2 && removecount != 0)
            {
                return continue_count;
            }
            else
                return 0;
        }
        return continue_count;
    }

    /// <summary>
    /// Removes hit together with the run of same-type balls directly ahead of and behind it. If any
    /// balls remain ahead of the removed run, it rolls them back to close the gap.
    /// </summary>
    void DestroyConnects(Ball hit)
    {
        float selectedTick = 0f;
        int hitIndex = balls.IndexOf(hit);
        List<Ball> selected = new List<Ball>();

        // backmost ends as the smallest index in the run (the ball furthest along). selectedTick
        // ends as the tick of the largest-index ball, the rearmost one removed.
        int backmost = 100;
        int frontmost = 0;

        for (int i = hitIndex - 1; i >= 0; i--)
        {
            Ball hitted = balls[i];
            if (hitted.Type == hit.Type)
            {
                selected.Add(hitted);
                backmost = i;
                if (i > frontmost)
                {
                    frontmost = i;
                    selectedTick = hitted.tick;
                }
            }
            else
            {
                break;
            }
        }
        for (int i = hitIndex + 1; i < balls.Count; i++)
        {
            Ball hitted = balls[i];
            if (hitted.Type == hit.Type)
            {
                selected.Add(hitted);
                if (i > frontmost)
                {
                    frontmost = i;
                    selectedTick = hitted.tick;
                }
            }
            else
            {
                break;
            }
        }

        for (int i = 0; i < selected.Count; i++)
        {
            int idx = balls.IndexOf(selected[i]);
            if (idx < backmost)
                backmost = idx;
        }

        if(hit != null && hit.gameObject != null)
        {
            int idx = balls.IndexOf(hit);
            if(idx > frontmost)
            {
                frontmost = idx;
                selectedTick = hit.tick;
            }
            if (idx < backmost)
                backmost = idx;
        }

        // The index is looked up again for each removal because every RemoveAt shifts the balls
        // behind it.
        for(int i = 0;i<selected.Count;i++)
        {
            int backIdx = balls.IndexOf(selected[i]);
            Destroy(selected[i].gameObject);
            balls.RemoveAt(backIdx);
        }

        if(hit != null && hit.gameObject != null)
        {
            int backIdx = balls.IndexOf(hit);
            Destroy(hit.gameObject);
            balls.RemoveAt(backIdx);
        }
        
        InvalidateBallInfo();

        // Removals only touch indices from backmost on, so balls[backmost - 1] is still the ball
        // right ahead of the gap. When backmost is 0, nothing rewinds and OnCascade is not
        // reached.
        if(backmost > 0)
        {
            Ball.holdon = true;
            // The balls ahead move back to where the rearmost removed ball was. E.g. ahead ball at
            // 0.5 and removed run at 0.488, 0.476 and 0.464 give a correction of 0.036, so the
            // ahead ball ends at 0.464, one gap ahead of the next ball at 0.452.
            float backCorrection = - selectedTick + balls[backmost - 1].tick;
            reversing = true;

            //첫번째 놈은 끝난 다음에 Stable로 변경하기
            balls[backmost - 1].SetCheckIfReach(backCorrection);
            for (int i = backmost - 2; i >= 0; i--)
            {
                balls[i].SetTryReverse(backCorrection);
            }

        }

    }


    /// <summary>
    /// Loads the clip from Resources by name and plays it, unless mute is 1 or the name is still in
    /// soundHash. Repeated calls before OnDestroySound removes the name therefore play it only
    /// once.
    /// </summary>
    public static void PlayAtFile(string file,bool loop = false)
    {
        if (PlayerPrefs.GetInt("mute", 0) == 1)
            return;

        if (soundHash.Contains(file))
            return;
        soundHash.Add(file);
        AudioClip clip = Resources.Load(file) as AudioClip;
        if (clip == null)
            return;
        PlayClipAt(file, clip, loop);
    }

    public static void PlayClipAt(string file, AudioClip clip, bool loop = false)
    {
        GameObject go = null;

        // Looping clips get a fixed object name and are not given the timed Destroy below.
        if (loop)
            go = new GameObject("BgmAudio");
        else
            go = new GameObject(file);

        go.AddComponent<AudioSource>();
        go.AddComponent<DestroySound>();
        go.GetComponent<DestroySound>().SetTick(clip.length);

        AudioSource source = go.GetComponent<AudioSource>();
        source.clip = clip;
        source.loop = loop;
        source.Play();
        if (!loop)
            Destroy(go, clip.length);
    }
}
