/*
 * A data asset that wraps a single Quest.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TutorialQuest", menuName = "ScriptableObject/TutorialQuest", order = 1)]
public class TutorialQuest : ScriptableObject
{
    public Quest quest;
}
