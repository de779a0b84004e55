using UnityEngine;
using TMPro;

public class PlayerNameInput : MonoBehaviour
{

    [Header("UI")]
    [SerializeField] private TMP_InputField nameInputField = null;

    public static string DisplayName { get; private set; }

    public static string LastNameKey = "Saved_Name";

    private void OnEnable()
    {
        nameInputField.text = PlayerPrefs.GetString(LastNameKey);
    }

    public void SavePlayerName()
    {
        DisplayName = nameInputField.text;

        PlayerPrefs.SetString(LastNameKey, DisplayName);
    }
}
