/*
 * Thin helpers that turn a Unity UI Button's interactable flag off or on.
 */
using UnityEngine.UI;

/// <summary>
/// Small UI helpers.
/// </summary>
public static class SetGui
{
    public static void SetButtonDisable(Button button)
    {
        button.interactable = false;
    }

    public static void SetButtonEnable(Button button)
    {
        button.interactable = true;
    }
}
