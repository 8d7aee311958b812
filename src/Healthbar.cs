using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's health, full at 1000, shown as the fill of the Image on the same object. At 0 the
/// game ends.
/// </summary>
public class Healthbar : MonoBehaviour
{
    private int health = 1000;

    public void ModifyHealth(int amount)
    {
        health -= amount;
        if (health < 0)
        {
            health = 0;
        }
        gameObject.GetComponent<Image>().fillAmount = health / 1000f;
        if (health == 0)
        {
            Application.Quit();
        }
    }
}
