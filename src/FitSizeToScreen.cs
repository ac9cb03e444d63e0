/*
 * In edit mode too, keeps the RectTransform's width equal to height times the screen aspect; for
 * example, height 1280 on a 1080x1920 screen gives a width of 720.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FitSizeToScreen : MonoBehaviour
{
    public int height = 1280;
    void Update()
    {
        RectTransform rt = transform as RectTransform;

        int width = (int)(height * ((float)Screen.width / Screen.height));

        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
    }
}
