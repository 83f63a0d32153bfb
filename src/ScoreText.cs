/*
 * Shows a given text and destroys its object after LIFE_TIME, one second.
 */
using UnityEngine;

public class ScoreText : MonoBehaviour
{
    public const float LIFE_TIME = 1f;

    public void Init(string text)
    {
        GetComponent<TextMesh>().text = text;
        Destroy(gameObject, LIFE_TIME);
    }
}
