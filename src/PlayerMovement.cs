/*
 * Reads raw input axes each frame and moves the body in physics steps; normalizing keeps diagonal
 * speed at moveSpeed rather than about 1.41 times it.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    public float moveSpeed = 5f;
    public Rigidbody2D rb;
    Vector2 movement;
  
    // Update is called once per frame
    void Update()
    {
        movement.x = Input.GetAxisRaw("Horizontal");
        movement.y = Input.GetAxisRaw("Vertical");
       
    }

    void FixedUpdate()
    {
       
        rb.MovePosition(rb.position + movement.normalized * moveSpeed * Time.fixedDeltaTime);
    
    }

}
