/*
 * Main menu: Play hides this menu and shows PizzaMenu and its settings button. Settings opens the
 * settings screen and its close button, and Escape closes settings only while that screen is
 * active.
 */
using UnityEngine;

public class UIMainMenu : MonoBehaviour
{

    public GameObject SettingsScreen;
    public GameObject CloseSettingsButton;
    public GameObject PizzaSettingsButton;

    public GameObject PizzaMenu;

	void Update ()
	{
	    if (Input.GetKeyDown(KeyCode.Escape) && SettingsScreen.activeSelf)
	    {
	        CloseSettings();
	    }
	}

    public void Settings()
    {
        CloseSettingsButton.SetActive(true);
        SettingsScreen.SetActive(true);
    }

    public void CloseSettings()
    {
        CloseSettingsButton.SetActive(false);
        // The settings screen is hidden through its Animator Hide trigger rather than SetActive,
        // so the animation decides when it disappears.
        SettingsScreen.GetComponent<Animator>().SetTrigger("Hide");
    }

    public void Play()
    {
        gameObject.SetActive(false);
        PizzaMenu.SetActive(true);
        PizzaSettingsButton.SetActive(true);
    }

    public void Exit()
    {
        Application.Quit();
    }
}
