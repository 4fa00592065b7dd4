/*
 * Watches for objects on prefabLayer near this owned object and reports them on the minimap. Every
 * activeTime seconds, the owner checks a circle of detectionRadius. A hit fades the minimap text
 * in, points the minimap camera at this object for activeTime seconds, and makes the minimap image
 * blink red and white until that time ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine.UI;

public class MachineDetector : MonoBehaviourPun
{
    public Camera miniMapCam;
    public float activeTime = 12f;
    public float detectionRadius = 5f;
    private bool isCooldown = false;
    public bool redLight = true;
    public bool stopBlinking = true;
    public GameObject miniMap;
    public LayerMask prefabLayer;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (!stopBlinking)
        {
            // redLight stays false while a blink cycle runs, so only one StartBlinking coroutine
            // is active at a time. Each cycle is 1 s red, then 1 s white.
            if(redLight && photonView.IsMine)
            {
                redLight = false;
                StartCoroutine(StartBlinking());
            }
        }

        if (!isCooldown && photonView.IsMine)
        {
            {
                Collider2D[] hitColliders = Physics2D.OverlapCircleAll(transform.position, detectionRadius, prefabLayer);
                foreach (Collider2D hitCollider in hitColliders)
                {

                    stopBlinking = false;
                    activate();
                    // The loop only needs to know whether any collider was found, so it stops
                    // after the first.
                    break;
                }
                // The cooldown starts after every check, hit or not, so with the default of 12 s
                // the area is scanned once every 12 s.
                cool();
            }
        }
    }

    void activate()
    {
        miniMap.GetComponentInChildren<TMP_Text>().alpha = 1;
        StartCoroutine(takeAlpha());
        StartCoroutine(Active());
    }

    void cool()
    {
        StartCoroutine(Cooldown());
    }

    IEnumerator takeAlpha()
    {
        while(miniMap.GetComponentInChildren<TMP_Text>().alpha > 0)
        {
            // Lowers alpha by 0.05 every 0.5 s; from 1 the text fades out in 20 steps, about ten
            // seconds.
            miniMap.GetComponentInChildren<TMP_Text>().alpha -= .05f;
            yield return new WaitForSeconds(.5f);
        }
    }

    IEnumerator Active()
    {
        miniMapCam.GetComponent<CameraFollow>().Target = transform;
        yield return new WaitForSeconds(activeTime);
        stopBlinking = true;
        miniMapCam.GetComponent<CameraFollow>().Target = null;
    }

    IEnumerator Cooldown()
    {
        isCooldown = true;
        yield return new WaitForSeconds(activeTime);
        isCooldown = false;
    }
    IEnumerator StartBlinking()
    {
        miniMap.GetComponentInChildren<RawImage>().color = Color.red;
        yield return new WaitForSeconds(1f);
        miniMap.GetComponentInChildren<RawImage>().color = Color.white;
        yield return new WaitForSeconds(1f);
        redLight = true;
    }
}
