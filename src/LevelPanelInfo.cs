using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelPanelInfo : MonoBehaviour
{
    public RectTransform levelImage;
    public RectTransform levelStars;
    public RectTransform levelTime;
    public RectTransform levelName;
    public RectTransform challenges;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
