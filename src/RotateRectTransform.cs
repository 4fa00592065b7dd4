using UnityEngine;

public class RotateRectTransform : MonoBehaviour
{
    public float rotationSpeed = 15;
    private Vector3 rotationVector;
    private RectTransform rectTransform;

    // Start is called before the first frame update
    void Start()
    {
        rectTransform = gameObject.GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        // Scaling by deltaTime makes rotationSpeed degrees per second, so 15 gives one full turn
        // in 24 seconds.
        rotationVector = Vector3.forward * rotationSpeed * Time.deltaTime;

        rectTransform.Rotate(rotationVector);
    }
}
