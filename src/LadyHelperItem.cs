using UnityEngine;

/// <summary>
/// The shop's helper lady: she says a line about what the player just did.
/// </summary>
public class LadyHelperItem : MonoBehaviour
{
    public UILabel wordsLabel;

    public void Say(WordsType type)
    {
        wordsLabel.text = LocalizationTool.GetText("lady_helper_" + type);
    }
}
