/*
 * Runs the title screen. Start shows the panel with the three best scores, hides the play objects
 * and resets the Board as a demo. While the panel is up, a fresh left press is ray-cast, and a hit
 * on Easy, Normal or Hard starts that level as a real game. TryShow relies on Board.Instance being
 * set whenever it runs.
 */
using UnityEngine;

public class IntroController : MonoBehaviour
{
    public static IntroController Instance;
    public GameObject objIntro;
    public Camera cam;
    /// <summary>
    /// The best scores of EASY, NORMAL and HARD, in that order.
    /// </summary>
    public TextMesh[] txtBest;

    void Awake()
    {
        // The tests reach the intro through this static.
        Instance = this;
    }

    void Start()
    {
        TryShow();
    }

    /// <summary>
    /// Shows the intro with the best scores, hides the play objects and runs the demo chain behind.
    /// </summary>
    public void TryShow()
    {
        objIntro.SetActive(true);
        for (int i = 0; i < Board.Instance.playObjs.Length; i++)
        {
            Board.Instance.playObjs[i].SetActive(false);
        }
        txtBest[0].text = Board.GetBestScore(LEVEL_TYPE.EASY).ToString();
        txtBest[1].text = Board.GetBestScore(LEVEL_TYPE.NORMAL).ToString();
        txtBest[2].text = Board.GetBestScore(LEVEL_TYPE.HARD).ToString();
        Board.Instance.demo = true;
        Board.Instance.ResetGame();
    }

    void Update()
    {
        // Only the frame in which the button goes down counts, so holding it starts nothing twice.
        if (!objIntro.activeSelf || !Input.GetMouseButtonDown(0))
            return;

        Ray ray = cam.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 1000f))
        {
            string hitName = hit.collider.gameObject.name;
            if (hitName == "Easy")
                StartLevel(LEVEL_TYPE.EASY);
            else if (hitName == "Normal")
                StartLevel(LEVEL_TYPE.NORMAL);
            else if (hitName == "Hard")
                StartLevel(LEVEL_TYPE.HARD);
        }
    }

    void StartLevel(LEVEL_TYPE level)
    {
        Board.PlayAtFile("click", false);
        objIntro.SetActive(false);
        // level_type and demo are set before ResetGame; the level tests check both and the lanes
        // in use right after.
        Board.level_type = level;
        Board.Instance.demo = false;
        Board.Instance.ResetGame();
    }
}
