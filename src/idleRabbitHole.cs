using UnityEngine;

/// <summary>
/// Has no behaviour yet.
/// </summary>
public class idleRabbitHole : MonoBehaviour
{
    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
