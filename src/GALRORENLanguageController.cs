/*
 * Lets a menu cycle LocalizationManager's current language and shows its enum name. On
 * confirmation it refreshes the gathered LocalizedText components and saves the choice.
 * previousLanguage holds the last confirmed name, so GetPreviousLanguage can undo an unconfirmed
 * change by parsing that name back to the enum.
 */
using GALROREN.Singleton;



using UnityEngine;

using UnityEngine.SceneManagement;

using UnityEngine.UI;


public class GALRORENLanguageController : MonoBehaviour
{
    public Text currentLanguageText;

    public string previousLanguage;

    public LocalizedText[] allLocalizedText;

    public LocalizedText[] additionalLocalizedText;

    private void Start()
    {
        LoadAllLocalizedText();
        AssignCurrentLanguage();
        previousLanguage = currentLanguageText.text;
    }

    public void PreviousLanguage()
    {
        // Steps down while above English, and stepping back from English wraps to Українська; a
        // value below English is left as it is.
        if (LocalizationManager.currentLanguage > LocalizationManager.Languages.English)
        {
            LocalizationManager.currentLanguage--;
            AssignCurrentLanguage();
        }
        else if (LocalizationManager.currentLanguage == LocalizationManager.Languages.English)
        {
            LocalizationManager.currentLanguage = LocalizationManager.Languages.Українська;
            AssignCurrentLanguage();
        }
    }

    public void NextLanguage()
    {
        // The mirror case: stepping forward from Українська wraps to English.
        if (LocalizationManager.currentLanguage < LocalizationManager.Languages.Українська)
        {
            LocalizationManager.currentLanguage++;
            AssignCurrentLanguage();
        }
        else if (LocalizationManager.currentLanguage == LocalizationManager.Languages.Українська)
        {
            LocalizationManager.currentLanguage = LocalizationManager.Languages.English;
            AssignCurrentLanguage();
        }
    }

    public void LoadAllLocalizedText()
    {
        // FindObjectsOfType returns only active objects loaded at this moment; texts outside that
        // set are refreshed only if listed in additionalLocalizedText.
        allLocalizedText = FindObjectsOfType<LocalizedText>();
    }

    public void SetCurrentLanguage()
    {
        for (int i = 0; i < allLocalizedText.Length; i++)
        {
            allLocalizedText[i].GetLocalizedText();
        }

        for (int i = 0; i < additionalLocalizedText.Length; i++)
        {
            additionalLocalizedText[i].GetLocalizedText();
        }

        previousLanguage = currentLanguageText.text;

        // The enum's integer value is stored and written out through InfoLoadManager.
        InfoLoadManager.Instance.OurInfo.Language = (int)LocalizationManager.currentLanguage;
        InfoLoadManager.Instance.SaveLevelsInfo();
    }

    public void AssignCurrentLanguage()
    {
        currentLanguageText.text = LocalizationManager.currentLanguage.ToString();
    }

    public void SetPreviousLangauge()
    {
        previousLanguage = currentLanguageText.text;
    }

    public void GetPreviousLanguage()
    {
        currentLanguageText.text = previousLanguage;
        // Enum.Parse throws if previousLanguage is not an enum name; it normally holds the text
        // that AssignCurrentLanguage set from the enum's ToString.
        LocalizationManager.currentLanguage = (LocalizationManager.Languages)System.Enum.Parse(typeof(LocalizationManager.Languages), previousLanguage);
    }
}
