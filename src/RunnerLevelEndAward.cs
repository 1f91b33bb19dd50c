/*
 * Makes the award pulse and spin while its renderer is visible. It uses real time since startup,
 * so the motion does not depend on game time.
 */
using UnityEngine;

public class RunnerLevelEndAward : BaseMonoBehaviour
{
    public float ScaleSpeed = 4.0F;
    public float ScaleDelta = 0.03F;
    public float BaseScale = 1.0F;
    public float RotationSpeed = 20.0F;

    Vector3 originalScale;

    protected override void Start() {
        base.Start();
        originalScale = transform.localScale;
    }

    void Update() {
        if (GetComponent<Renderer>().isVisible) {
            // The scale factor swings between BaseScale - ScaleDelta and BaseScale + ScaleDelta,
            // for example 0.97 to 1.03. It is applied to the scale captured at Start.
            float scale = Mathf.Sin(Time.realtimeSinceStartup * ScaleSpeed) *
                ScaleDelta + BaseScale;
            transform.localScale = new Vector3(
                    scale * originalScale.x, scale * originalScale.y, scale * originalScale.z);

            // Turns about the forward axis by RotationSpeed degrees per second of real time,
            // starting from startRotation.
            transform.localRotation =
                Quaternion.AngleAxis(RotationSpeed * Time.realtimeSinceStartup,
                                     Vector3.forward) * startRotation;
        }
    }
}
