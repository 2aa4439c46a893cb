using UnityEngine;

/// <summary>
/// Empty component; attaching it has no effect on the console.
/// </summary>
public class ConsoleOpen : MonoBehaviour
{
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
