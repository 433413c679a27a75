using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The plate behind the title menu's buttons: it shows the variant of the button highlighted.
/// </summary>
public class GALRORENPlatesSpriteController : MonoBehaviour
{
    public Image Plate;

    public Sprite[] PlateVariants;

    public void SetPlateVariant(int index)
    {
        Plate.sprite = PlateVariants[index];
    }
}
