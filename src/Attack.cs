/*
 * Drives the local player's shooting and levelling. On the owning client, Update spends one ammo
 * per click once the cooldown has run out and calls Shoot, which spawns one networked bullet per
 * fire point using the prefab for the current level. ExpIncrease fills the experience slider. When
 * the slider reaches 1, Update raises the level (up to 3), heals by 0.25, tells every client
 * through the SetActive RPC to show the next evolution object, and adds that object's transform as
 * another fire point. The slider and the ammo text are found under miniMap, which Player.Start
 * assigns.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using UnityEngine.UI;
using TMPro;

public class Attack : MonoBehaviourPun
{
    public List<Transform> FirePoints = new List<Transform>();
    public GameObject RegularbulletPrefab;
    public GameObject ExpressbulletPrefab;
    public GameObject SlugbulletPrefab;
    public GameObject HeavyBulletPrefab;
    public float force = 10f;
    public int ammoCount;
    public int level;
    /// <summary>
    /// Starts at 1, so the first shot waits one second. It is reset to 0.1 after each shot, so
    /// repeated clicks fire at most about ten times a second.
    /// </summary>
    public float cooldownTime = 1f;
    public TMP_Text ammotext;
    public Slider ExpUI;
    public float hitpoint = 0.05f;
    public GameObject evol1;
    public GameObject evol2;
    public GameObject evol3;
    public PhotonView pv;
    public Camera miniMapCamera;
    public GameObject miniMap;
    // Start is called before the first frame update
    void Start()
    {
        if (pv.IsMine)
        {
            ExpUI = miniMap.GetComponentInChildren<Slider>();
            ammotext = miniMap.GetComponentInChildren<TMP_Text>();
            ammotext.text = ammoCount.ToString();
        }
    }
    [PunRPC]
    public void SetActive(int evol)
    {
        // Maps evol 1, 2 and 3 to evol1, evol2 and evol3; any other value falls outside the array.
        // The RPC is sent to RpcTarget.All, so the object appears on every client's copy of this
        // player.
        new[] { evol1, evol2, evol3 }[evol - 1].SetActive(true);
    }


    // Update is called once per frame
    void Update()
    {

        if (pv.IsMine)
        {


            // Only the owner levels up, and the level < 3 test stops upgrades after level 3.
            // Resetting the slider to 0 below starts progress toward the next level.
            if (ExpUI.value >= 1 && level < 3)
            {
                this.gameObject.GetComponent<PlayerHealth>().AddHealth(.25f);
                level++;

                if (level == 1)
                {
                    pv.RPC("SetActive", RpcTarget.All, 1);
                    // Fire points are added only on the owning client, which is the only client
                    // that calls Shoot. With one starting fire point, level 3 fires four bullets
                    // per shot.
                    FirePoints.Add(evol1.GetComponent<Transform>());
                }
                else if (level == 2)
                {
                    pv.RPC("SetActive", RpcTarget.All, 2);
                    FirePoints.Add(evol2.GetComponent<Transform>());
                }
                else if (level == 3)
                {
                    pv.RPC("SetActive", RpcTarget.All, 3);
                    FirePoints.Add(evol3.GetComponent<Transform>());
                }
                ExpUI.value = 0;

            }


            // Player.isMovable is false while the scene camera is active, so the cooldown does not
            // tick and no shots fire during that time.
            if (pv.IsMine && GetComponent<Player>().isMovable)
            {
                if (cooldownTime > 0)
                {
                    cooldownTime -= Time.deltaTime;
                }

                if (Input.GetMouseButtonDown(0) && cooldownTime <= 0 && ammoCount > 0)
                {
                    ammoCount--;
                    ammotext.text = ammoCount.ToString();
                    Shoot();
                    cooldownTime = .1f;
                }

            }

        }
    }

    public void AddAmmo(int count)
    {
        ammoCount += count;
        ammotext.text = ammoCount.ToString();
    }

    public void Shoot()
    {
        if (pv.IsMine)
        {
            if (level == 0)
            {
                foreach (Transform firePoint in FirePoints)
                {
                    GameObject bullet = PhotonNetwork.Instantiate(RegularbulletPrefab.name, firePoint.position, firePoint.rotation);
                    bullet.GetComponent<Bullet>().detectTag = "AI";
                    // Each bullet is launched with a single impulse along the fire point's local
                    // right axis, scaled by force. detectTag and player are set on the local
                    // instance that PhotonNetwork.Instantiate returns.
                    bullet.GetComponent<Rigidbody2D>().AddForce(firePoint.right * force, ForceMode2D.Impulse);
                    bullet.GetComponent<Bullet>().player = this.gameObject;
                }
            }
            else if (level == 1)
            {
                foreach (Transform firePoint in FirePoints)
                {
                    GameObject bullet = PhotonNetwork.Instantiate(ExpressbulletPrefab.name, firePoint.position, firePoint.rotation);
                    bullet.GetComponent<Bullet>().detectTag = "AI";
                    bullet.GetComponent<Rigidbody2D>().AddForce(firePoint.right * force, ForceMode2D.Impulse);
                    bullet.GetComponent<Bullet>().player = this.gameObject;
                }
            }
            else if (level == 2)
            {
                foreach (Transform firePoint in FirePoints)
                {
                    GameObject bullet = PhotonNetwork.Instantiate(SlugbulletPrefab.name, firePoint.position, firePoint.rotation);
                    bullet.GetComponent<Bullet>().detectTag = "AI";
                    bullet.GetComponent<Rigidbody2D>().AddForce(firePoint.right * force, ForceMode2D.Impulse);
                    bullet.GetComponent<Bullet>().player = this.gameObject;
                }
            }
            else if (level == 3)
            {
                foreach (Transform firePoint in FirePoints)
                {
                    GameObject bullet = PhotonNetwork.Instantiate(HeavyBulletPrefab.name, firePoint.position, firePoint.rotation);
                    bullet.GetComponent<Bullet>().detectTag = "AI";
                    bullet.GetComponent<Rigidbody2D>().AddForce(firePoint.right * force, ForceMode2D.Impulse);
                    bullet.GetComponent<Bullet>().player = this.gameObject;
                }
            }
        }
    }

    public void ExpIncrease()
    {
        // With the default hitpoint of 0.05, about twenty calls take the slider from 0 to 1, which
        // triggers the next level in Update.
        ExpUI.value += hitpoint;


    }
}
