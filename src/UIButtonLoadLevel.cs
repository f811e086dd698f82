using UnityEngine;

public class UIButtonLoadLevel : MonoBehaviour
{
    public string levelName;

    // Use this for initialization
    void Start()
    {
    }
    
    // Update is called once per frame
    void Update()
    {
    }
    
    void OnClick()
    {
        Application.LoadLevel(levelName);
    }
}
