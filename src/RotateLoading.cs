/*
 * Spins a loading image clockwise in 45-degree steps every 0.1 seconds while the image is active.
 */
using UnityEngine;
using UnityEngine.UI;



public class RotateLoading : MonoBehaviour
{ 
    float rotationInterval = 0.1f; // Adjust this value to change the speed of rotation
    private float nextRotationTime = 0f;
    [SerializeField] Image loadingImage;

    void RotateLoadingImage()
    {
        if (loadingImage.gameObject.activeSelf)
        {
            // Example: 360 / 45 gives 8 steps, so one turn takes about 0.8 seconds; at most one
            // step happens per frame.
            if (Time.time >= nextRotationTime)
            {
                loadingImage.rectTransform.Rotate(0, 0, -45);
                nextRotationTime = Time.time + rotationInterval;
            }
        }
       
    }

    private void Update()
    {
        RotateLoadingImage();
    }
}
