using UnityEngine;

public class Debugger : MonoBehaviour
{
    public string lul;
    public float wwwww;
    /**
    * Print ToConsole <Message>
    */
    public void Printt(string message)
    {
        Debug.Log(message);
    }

    /**
     * Print Masge N amount of times <Amount> to Console
     * <Message>
     */
    public void Repeat(int amount, string message)
    {
        // Zero or a negative amount logs nothing.
        for (int i = 0; i < amount; i++)
        {
            Debug.Log(message);
        }
    }

    /// <summary>
    /// Lets the console's float argument parsing be checked from the log.
    /// </summary>
    public void TestFloat(float test)
    {
        Debug.Log(test);
    }
}
