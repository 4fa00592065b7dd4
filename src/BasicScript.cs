/*
 * Moves a Rigidbody2D by keyboard input and lets A and S fade the material float "_Float" up to 1
 * or down to 0. Hitting anything on layer 6 spawns a death effect and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

public class BasicScript : MonoBehaviour
{
   public float speed = 4f;
   public Material mat;
   private Rigidbody2D rb;
   public GameObject deathVfx;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();   
    }

   private void FixedUpdate() {

      float _x = Input.GetAxisRaw("Horizontal");
      float _y = Input.GetAxisRaw("Vertical");
      Vector2 vec = new Vector2(_x,_y);
      // Inside FixedUpdate, Time.deltaTime returns the fixed step, so speed is in units per
      // second.
      vec = vec * Time.deltaTime * speed;
      Vector2 pos = new Vector2(rb.transform.position.x, rb.transform.position.y);
      rb.MovePosition(pos + vec);
   }

   private void Update() {
      if(Input.GetKeyDown(KeyCode.A)){
         StartCoroutine(SetOne());
      }

      if(Input.GetKeyDown(KeyCode.S)){
         StartCoroutine(SetZero());
      }


   }

   IEnumerator SetZero(){
      float value = mat.GetFloat("_Float");

      // Steps of 0.01 every 0.05 s take about 5 s to go from 1 to 0, and the last step can end
      // slightly past the limit.
      while(value > 0f){
         value -= 0.01f;
         mat.SetFloat("_Float", value);
         yield return new WaitForSeconds(0.05f);
      }
   }

   IEnumerator SetOne(){
      float value = mat.GetFloat("_Float");


      while(value < 1f){
         value += 0.01f;
         mat.SetFloat("_Float", value);
         yield return new WaitForSeconds(0.05f);
      }
   }

   private void OnCollisionEnter2D(Collision2D other) {
      if (other.gameObject.layer == 6)
      {
         Destroy(Instantiate(deathVfx, transform.position, Quaternion.identity),5);
         Destroy(gameObject);
      }
   }
}
