/*
 * Keeps a rolling record of the Rigidbody2D velocity, one entry per physics step, and answers
 * queries over the newest entries: the largest by magnitude, or the average. The execution order
 * makes its FixedUpdate run after default-order scripts in the same step.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[DefaultExecutionOrder(10000000)]
public class VelocityHistory : MonoBehaviour
{
    [SerializeField] private int bufferLimit = 150;
    private LimitedQueue<Vector2> velocityBuffer;
    private Rigidbody2D rb;


    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        velocityBuffer = new LimitedQueue<Vector2>(bufferLimit);
    }

    void FixedUpdate()
    {
        velocityBuffer.Add(rb.linearVelocity);
    }

    public Vector2 GetMaxOfPastFrames(int pastFrames)
    {
        Vector2 CurBiggest = Vector2.zero;
        Vector2[] frames = GetRecentEntrys(pastFrames);

        for (int i = 0; i < frames.Length; i++)
        {
            Vector2 CurVec2 = frames[i];

            // Strict comparison keeps the newest of equal-magnitude vectors; with no entries the
            // result stays zero.
            if (CurVec2.magnitude > CurBiggest.magnitude)
                CurBiggest = CurVec2;
        }

        return CurBiggest;
    }

    /// <summary>
    /// Scan through Range and Get the Biggest V2 Bertrag
    /// </summary>
    /// <param name="seconds"></param>
    /// <returns></returns>
    public Vector2 GetMaxValFromSecondsAgo(float seconds)
    {
        return GetMaxOfPastFrames(Mathf.RoundToInt(seconds / Time.fixedDeltaTime));
    }


    /// <summary>
    /// Newest first; a count above the stored total returns everything stored.
    /// </summary>
    public Vector2[] GetRecentEntrys(int count) => velocityBuffer.TakeLast(count).Reverse().ToArray();

    public Vector2 GetAverageVal(int pastFrames)
    {
        var lastEntries = velocityBuffer.TakeLast(pastFrames);
        Vector2 sum = Vector2.zero;
        int count = 0;

        foreach (var vel in lastEntries)
        {
            sum += vel;
            count++;
        }

        // Dividing by the number actually read averages over fewer entries while the buffer is
        // still filling.
        return count > 0 ? sum / count : Vector2.zero;
    }
}

public class LimitedQueue<T> : Queue<T>
{
    private int _maxLength;

    public LimitedQueue(int maxLength)
    {
        _maxLength = maxLength;
    }

    /// <summary>
    /// Drops the oldest entry once the cap is reached; calling Enqueue directly bypasses the cap.
    /// </summary>
    public void Add(T item)
    {
        if (Count >= _maxLength)
        {
            Dequeue();
        }

        Enqueue(item);
    }
}
