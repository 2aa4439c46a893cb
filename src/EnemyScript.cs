using UnityEngine;

public class EnemyScript : MonoBehaviour
{
    [SerializeField]
    private bool moves = false;

    [SerializeField]
    private int direction = -1;

    [SerializeField]
    private float speed = 10;

    private Rigidbody2D rb;
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {
        // Velocity is set every frame while moves is on, overriding any push from collisions;
        // direction is meant as -1 or 1 to flip the side.
        if(moves)
        {
            rb.linearVelocityX = speed * direction;
        }
    }

    void FixedUpdate()
    {

    }
}
