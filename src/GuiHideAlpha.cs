/*
 * Gives a GuiImage its own copy of its material, so per-image shader parameters do not affect
 * other images that share the original. When a background object is set, it first remaps the
 * image's texture coordinates to show the matching part of the background's texture. It then
 * writes a position offset, a size, the hide direction and the hide factor into the shader vector
 * _Params1.
 */
using UnityEngine;

/// <summary>
/// Gui hide effect.
/// Name: GuiHideAlpha
/// </summary>
public class GuiHideAlpha : MonoBehaviour
{
    private enum E_HideDirection
    {
        HideLeft,
        HideRight,
        HideUp,
        HideDown
    };

    [SerializeField]
    private E_HideDirection m_HideDirection = E_HideDirection.HideLeft;

    [SerializeField]
    GameObject m_BackgroundToMap = null;

    // Determines when the panels are hidden. 1 is a good value in a 2-column layout, 2 is a good value for 4-column layout (or maybe a 3-column layout with a wide sidemenu)
    [SerializeField, Range(1f, 4f)]
    private float m_HideFactor = 2f;

    // counter to generate unique material names
    private static int m_MaterialCounter = 0;
    
    /// <summary>
    /// Unity start.
    /// </summary>
    void  Start ()
    {
        GuiImage sourceImage = GetComponent<GuiImage>();
        if (null != sourceImage)
        {
            // Create new Material
            Material material = new Material(sourceImage.Material);
            // The counter is static, so every instance in the session adds a distinct suffix to
            // its copy's name.
            material.name += "_" + m_MaterialCounter;
            m_MaterialCounter++;

            // Map Guimage to Backgorund
            if (null != m_BackgroundToMap)
            {
                GuiImage backgroundImage = m_BackgroundToMap.GetComponent<GuiImage>();
                if (null != backgroundImage)
                {
                    Rect backgroundPos = backgroundImage.GuiTransform.Position;
                    Rect imagePos = sourceImage.GuiTransform.Position;
                    // Example: background at x=100 with width 400 and image at x=200 with width
                    // 100 give xFraction 0.25 and widthFraction 0.25. A background mapping of x 0,
                    // width 1 then yields an image mapping of x 0.25, width 0.25.
                    var xFraction = (imagePos.x - backgroundPos.x) / backgroundPos.width;
                    var yFraction = (imagePos.y - backgroundPos.y) / backgroundPos.height;
                    var widthFraction = imagePos.width / backgroundPos.width;
                    var heightFraction = imagePos.height / backgroundPos.height;

                    Rect mapping = sourceImage.Mapping;
                    mapping.x = backgroundImage.Mapping.x + backgroundImage.Mapping.width * xFraction;
                    mapping.y = backgroundImage.Mapping.y + backgroundImage.Mapping.height * yFraction;
                    mapping.width = backgroundImage.Mapping.width * widthFraction;
                    mapping.height = backgroundImage.Mapping.height * heightFraction;
                    sourceImage.Mapping = mapping;
                }
            }

            SetMaterialParams(material, sourceImage);
            sourceImage.Material = material;
        }
    }

    private void SetMaterialParams(Material material, GuiImage image)
    {
        Vector2 screenSize = image.GuiTransform.Canvas.ScreenSize;
        Vector2 screenHalfSize = screenSize * 0.5f;

        Rect imgRect = image.GuiTransform.Position;
        float alpha = 0f;
        float cutWidth = 0f;

        // left, right
        if (m_HideDirection == E_HideDirection.HideLeft ||
            m_HideDirection == E_HideDirection.HideRight)
        {
            // Both branches equal (x - half) / half, the image's left edge relative to screen
            // centre scaled to half a screen: on a 1000-wide screen, x=750 gives 0.5 and x=250
            // gives -0.5.
            if (imgRect.x > screenHalfSize.x)
            {
                alpha = imgRect.x - screenHalfSize.x;
                alpha /= screenHalfSize.x;
            }
            else
            {
                alpha = ((1.0f - imgRect.x / screenHalfSize.x) * (-1.0f));
            }
            // The size is also in half-screen units, so a 250-wide image on a 1000-wide screen
            // gives 0.5.
            cutWidth = imgRect.width / screenHalfSize.x;
        }
        // top, bottom
        else
        {
            // The vertical sign is reversed: on a 1000-high screen, y=750 gives -0.5 and y=250
            // gives 0.5.
            if (imgRect.y > screenHalfSize.y)
            {
                alpha = imgRect.y - screenHalfSize.y;
                alpha /= -screenHalfSize.y;
            }
            else
            {
                alpha = ((1.0f - imgRect.y / screenHalfSize.y) * 1.0f);
            }
            cutWidth = imgRect.height / screenHalfSize.y;
        }

        // The direction reaches the shader as its enum order: 0 left, 1 right, 2 up, 3 down.
        material.SetVector("_Params1", new Vector4(alpha, 
                                                   cutWidth, 
                                                   (int)m_HideDirection,
                                                   m_HideFactor));
    }
}
