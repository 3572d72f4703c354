/*
 * Declares a settings tab that adds nothing to UiTabContent.
 */
using UnityEngine;

public class UiSettingsTabContent : UiTabContent
{
}
