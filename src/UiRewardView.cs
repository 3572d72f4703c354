/*
 * Shows a word reward's icon from the event bundle and its localized text, both keyed by the
 * lowercased reward type name.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiRewardView : MonoBehaviour
{
    [SerializeField] private Image iconImage;
    [SerializeField] private Text rewardText;

    public void Init(int wordId, E_GiftCurrency rewardType)
    {
        iconImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleEvent, "reward_icon_" + rewardType.ToString().ToLower());
        // For example, word 2 with type RemoveEnemy looks up word_reward_2_removeenemy.
        rewardText.text = Localization.Instance.Get("word_reward_" + wordId + "_" + rewardType.ToString().ToLower());
    }
}
