/*
 * Loads the saved language on start and shows its enum name. Each click moves to another language,
 * saves it to PlayerPrefs and reinitialises localisation.
 */
using UnityEngine;

public class LanguageButton : MonoBehaviour 
{
    public UILabel label;

    public LanguageButton()
    {

    }

    public void Start()
    {
        if (PlayerPrefs.HasKey("Language"))
        {
            // Stored as the enum's integer value, the same form that OnClick writes.
            LocalisationUtility.Language = (Language)PlayerPrefs.GetInt("Language");
        }
        else
        {
            LocalisationUtility.Language = Language.English;
        }

        label.text = LocalisationUtility.Language.ToString();

    }

    public void OnClick()
    {
        Debug.Log(LocalisationUtility.Language.ToString());
        // Korean wraps to English and English jumps to CastilianSpanish; any other language steps
        // to the next enum value.
        if (LocalisationUtility.Language == Language.Korean)
        {
            LocalisationUtility.Language = Language.English;
        }
        else if (LocalisationUtility.Language == Language.English)
        {
            LocalisationUtility.Language = Language.CastilianSpanish;
        }
        else
        {
            LocalisationUtility.Language = (Language)((int)LocalisationUtility.Language) + 1;
        }

        label.text = LocalisationUtility.Language.ToString();
        PlayerPrefs.SetInt("Language", (int)LocalisationUtility.Language);
        LocalisationUtility.Init();
    }
}
