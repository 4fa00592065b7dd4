using UnityEngine;


public class PowerUp : MonoBehaviour
{
    public bool isPower = false;
   public Material mat;

    // Start is called before the first frame update
    void Start()
    {
        // Renderer.material returns this renderer's own copy, so only this pickup glows.
        mat = GetComponent<SpriteRenderer>().material;
       

        mat.SetFloat("_Intensity", 0f);
    }

    // Update is called once per frame
    void Update()
    {
        if (isPower == true)
        {
            
            // Cleared straight away, so the intensity is set once for each activation.
            isPower = false;
            mat.SetFloat("_Intensity", 10f);
        }

            
         
    }
}
