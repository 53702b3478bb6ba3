using UnityEngine;
using SmartLocalization;

/// <summary>
/// Sets a TextMesh from a SmartLocalization key and updates it whenever the language changes.
/// </summary>
public class LocalizedTextMesh : MonoBehaviour
{
    public string localizedKey = "INSERT_KEY_HERE";
    TextMesh textObject;

    void Start()
    {
        textObject = GetComponent<TextMesh>();
        
        // Get our current langauge from LanguageManager
        LanguageManager languageManager = LanguageManager.Instance;

        // Subscribe a method in our class to the OnChangeLanguage event.
        languageManager.OnChangeLanguage += OnChangeLanguage;

        OnChangeLanguage(languageManager);
    }

    void OnDestroy()
    {
        // Checks HasInstance so that destroying this object at shutdown does not create a new
        // manager.
        if (LanguageManager.HasInstance)
        {
            LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
        }
    }

    /// <summary>
    /// Handler for changing languages. Sets the text on the text control.
    /// </summary>
    void OnChangeLanguage(LanguageManager languageManager)
    {
        // Set our text once our language has changed.
        textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
    }

    /// <summary>
    /// Falls back to showing the key itself when the language has no entry for it, and looks up the
    /// TextMesh here if Start has not run yet.
    /// </summary>
    public void ChangeText(string key)
    {
        localizedKey = key;
        string text = LanguageManager.Instance.HasKey(key)
                            ? LanguageManager.Instance.GetTextValue(key)
                            : key;
        if (!textObject)
        {
            textObject = GetComponent<TextMesh>();
        }
        if (textObject)
        {
            textObject.text = text;
        }
        Debug.Log(textObject + ", " + text);
    }
}
