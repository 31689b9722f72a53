using UnityEngine;

/// <summary>
/// The arm shown while a falling player is lifted back to the arena; as the player's child it
/// rises with the rescue tween.
/// </summary>
public class RescueArm : MonoBehaviour
{
    public void Rescue()
    {
        gameObject.SetActive(true);
    }

    public void Bye()
    {
        gameObject.SetActive(false);
    }
}
