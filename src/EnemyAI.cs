/*
 * Walks a sprite through patrolPoints in order, loops back to the first after the last, and
 * mirrors the sprite on odd-numbered steps.
 */
using UnityEngine;

public class EnemyAI : MonoBehaviour
{
    public float moveSpeed = 5f;

    public Transform[] patrolPoints;

    private SpriteRenderer spriteRenderer;

    private int currentPatrolPointIndex;
    private Vector2 direction;

    // Start is called before the first frame update
    void Start()
    {
        currentPatrolPointIndex = 0;
        direction = (patrolPoints[currentPatrolPointIndex].position - transform.position).normalized;
        Debug.Log(currentPatrolPointIndex);
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        Debug.Log(currentPatrolPointIndex);
        Patrol();
    }

    void Patrol(){

        if (Vector2.Distance(patrolPoints[currentPatrolPointIndex].transform.position, transform.position) < .1f){
            currentPatrolPointIndex++;

            // The parity test uses the incremented index before wrapping. With 4 points, reaching
            // point 3 makes the index 4, which is even, so flipX is cleared and the index then
            // wraps to 0.
            if (currentPatrolPointIndex % 2 != 0){
                spriteRenderer.flipX = true;
            }else {
                spriteRenderer.flipX = false;
            }

            if (currentPatrolPointIndex >= patrolPoints.Length){
                currentPatrolPointIndex = 0;
            }
        }
        
        transform.position = Vector2.MoveTowards(transform.position, patrolPoints[currentPatrolPointIndex].transform.position, Time.deltaTime * moveSpeed);
    }


}
