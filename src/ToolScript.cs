using UnityEngine;

public class ToolScript : MonoBehaviour
{
    public GameObject inventory;
    public string currentTool = "";
    public int toolScore;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Reads the key but the result is not used.
    /// </summary>
    public void OnTriggerStay2D(Collider2D other)
    {
        bool spacePressed = Input.GetKey(KeyCode.Space);
    }
}
