using UnityEngine;

public class BackgroundCounter : MonoBehaviour
{
    [SerializeField] float fallSpeed = 200;//Pixels per second.
    float counterDiameter = 0;

    //True until the counter has fallen past the bottom of the screen.
    public bool IsOnScreen { get { return transform.position.y > -counterDiameter; } }

    public void MoveOnScreen(Vector2 spawnPosition)
    {
        transform.position = spawnPosition;
    }

    private void Awake()
    {
        counterDiameter = GetComponent<UnityEngine.UI.Image>().sprite.textureRect.width;
    }

    private void Update()
    {
        transform.position += Vector3.down * fallSpeed * Time.deltaTime;
    }
}
