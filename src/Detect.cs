/*
 * Every cooldownTime seconds, 2 by default, logs each collider on prefabLayer within 5 units of
 * this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Detect : MonoBehaviour
{
    public LayerMask prefabLayer;
    
    public float cooldownTime = 2f;
    private bool isCooldown;

    void Update()
    {
        if (!isCooldown){
            Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, 5, prefabLayer);
            
            foreach (Collider2D collider in colliders){
                Debug.Log("Found nearby prefab: " + collider.name);
                
            }
            StartCoroutine(Cooldown());
        }
    }

    IEnumerator Cooldown(){
        // The flag is set before the first yield, so it is already true when Update next runs and
        // no second scan starts.
        isCooldown = true;
        
        yield return new WaitForSeconds(cooldownTime);
        
        isCooldown = false;

    }
}
