/*
 * Aims a pistol at the mouse and fires bullets from it. Update turns the mouse's screen offset
 * into an angle and, while the left button is held, starts shootGun. FixedUpdate uses that angle
 * to rotate the pistol and pick a firing side. shootGun spawns a bullet on that side and blocks
 * new shots for shootSpeed seconds.
 */
using UnityEngine;
using Pathfinding;
using System.Collections;
using System.Collections.Generic;

public class PlayerAimWeapon : MonoBehaviour
{
    
    public float angle;
    Vector2 mousePos;
    

    public Transform Pistol;
    SpriteRenderer sprite;
    SpriteRenderer gunsprite;
    
    
    bool shootRight = true;


    public GameObject bullet;

    
    
    bool canShoot = true;
    public float shootSpeed;

    public Transform shootPoint;
    public Transform shootPointLeft;
    public float bulletSpeed;

    public void Awake()
    {
        canShoot = true;
    }
    private void Start()
    {

      
        sprite = GetComponent<SpriteRenderer>();
        gunsprite = Pistol.GetComponent <SpriteRenderer>();
    }



    void Update()
    {
        // Aiming

        mousePos = Input.mousePosition;
        Vector3 screenPosRelativeToSpawn =
              Camera.main.WorldToScreenPoint(transform.position);
        mousePos.x -= screenPosRelativeToSpawn.x;
        mousePos.y -= screenPosRelativeToSpawn.y;
            // The angle is in degrees from -180 to 180, with 0 pointing right; a mouse 100 pixels
            // right and 100 up gives 45.
            angle = Mathf.Atan2(mousePos.y, mousePos.x) * Mathf.Rad2Deg;


        // shootGun clears canShoot at once, so holding the button starts one coroutine per
        // cooldown.
        if (Input.GetMouseButton(0) && canShoot)
        {
            StartCoroutine(shootGun());
        }

        
    }
    void FixedUpdate()
    {


        // The pistol only changes within 25 degrees of right or left, and only when the sprite's
        // flipX already matches that side; other angles keep the last rotation and side.
        if (angle > -25 && angle < 25)
        {
            if (sprite.flipX == false)
            {
                Pistol.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
                sprite.flipX = false;
                gunsprite.flipX = false;

                shootRight = true;
            }
        }
        if (angle > 155 || angle < -155)
        {

            if (sprite.flipX == true)
            {
                Pistol.rotation = Quaternion.Euler(new Vector3(0, 0, angle + 180));
                sprite.flipX = true;
                gunsprite.flipX = true;

                shootRight = false;
            }
        }


    }






    public IEnumerator shootGun()
    {
        canShoot = false;

        if (shootRight == true)
        { 
        GameObject g = Instantiate(bullet, shootPoint.position, shootPoint.rotation);
        g.GetComponent<Rigidbody2D>().AddForce(shootPoint.right * bulletSpeed);
        Destroy(g, 5.0f);
        }
        if (!shootRight)
        {
            GameObject g = Instantiate(bullet, shootPointLeft.position, shootPointLeft.rotation);
            // Negating the force sends the bullet against the left point's right axis.
            g.GetComponent<Rigidbody2D>().AddForce(shootPointLeft.right * -bulletSpeed);
            Destroy(g, 5.0f);

        }

        yield return new WaitForSeconds(shootSpeed);

        canShoot = true;

    }
}
