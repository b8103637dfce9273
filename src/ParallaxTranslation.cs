/*
 * Moves the object each frame to the camera's x and y, scaled per axis, keeping its own z.
 */
using UnityEngine;

public class ParallaxTranslation : PeriodicBehavior
{
    protected override void Update()
    {
        base.Update();

        // A Factor.x of 0.5 with the camera at x = 10 gives x = 5.
        Vector3 newPos = new Vector3(CameraControl.Instance.transform.position.x * Factor.x,
            CameraControl.Instance.transform.position.y * Factor.y, transform.position.z);

        transform.position = newPos;
    }

    [Tooltip("Parallax factor. 0 = no motion, >1 = excess motion")]
    public Vector2 Factor = Vector2.one;
}
