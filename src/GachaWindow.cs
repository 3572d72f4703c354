using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Artifact gacha dialog: the player picks one of several chests, and the chosen one opens to show
/// the artifact bought.
/// </summary>
public class GachaWindow : Window
{
    /// <summary>
    /// [System.Action] 닫기 버튼을 클릭했습니다. 콜백을 설정합니다.
    /// </summary>
    public Action onClickCloseButton;

    /// <summary>
    /// [System.Action] 획득 버튼을 클릭했습니다. 콜백을 설정합니다.
    /// </summary>
    public Action onClickGetButton;

    [Header("버튼 관련")]
    // 닫기 버튼
    [SerializeField]
    private Button closeButton;

    [Header("보물상자 관련 (이곳은 유니티UI : Image, Text 만 사용해주세요, Graphic 을 사용하지 마세요. 버그의 원인이 됩니다.)")]
    // 프리팹: 보물상자
    [SerializeField]
    private UiChest[] uiChests;

    // 유물 정보
    [SerializeField]
    private GameObject artifactInfoGO;
    [SerializeField]
    private Text artifactName;
    [SerializeField]
    private Text artifactDesc;

    [Header("선택 정보 관련")]
    // 선택 정보 텍스트
    [SerializeField]
    private Text selectText;

    /// <summary>
    /// Info panel positions, indexed by chest index. This matches the uiChests order and assumes at
    /// most three chests.
    /// </summary>
    private Vector3[] artifactInfoPositions = new Vector3[] {
        new Vector3(0f, 130f, 0f),
        new Vector3(590f, 130f, 0f),
        new Vector3(0f, 130f, 0f),
    };
    private Artifact currArtifact;

    /// <summary>
    /// 윈도우를 표시합니다.
    /// </summary>
    /// <param name="animation">애니메이션 표시 여부</param>
    public override void Show(bool animation = true)
    {
        base.Show(animation);

        // Each chest is given its index so the click callback reports which one was chosen.
        for (var i = 0; i < uiChests.Length; ++i)
        {
            uiChests[i].Init(i);
            uiChests[i].Interactable = true;
            uiChests[i].onClickButton = OnClickChestButton;
            uiChests[i].onEndOpenAnimation = OnEndOpenChestAnimation;
        }

        closeButton.gameObject.SetActive(true);

        artifactInfoGO.SetActive(false);
        selectText.gameObject.SetActive(true);
    }

    /// <summary>
    /// 윈도우를 숨깁니다.
    /// </summary>
    /// <param name="animation">애니메이션 표시 여부</param>
    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        // [System.Action] 닫기 버튼을 클릭했습니다. 콜백을 초기화합니다.
        onClickCloseButton = null;

        // [System.Action] 획득 버튼을 클릭했습니다. 콜백을 초기화합니다.
        onClickGetButton = null;
    }

    /// <summary>
    /// Buys first. A negative result means the purchase failed, and the chests stay selectable.
    /// </summary>
    private void SelectChest(int index)
    {
        var result = GameController.Instance.BuyArtifact(); // 유물 구매하기
        if (result < 0)
            return;

        // Once a purchase goes through, closing and further picks are blocked so only one chest
        // opens per showing.
        closeButton.gameObject.SetActive(false);
        for (var i = 0; i < uiChests.Length; ++i)
        {
            uiChests[i].Interactable = false;
        }

        var artifact = DataCenter.Instance.ArtifactManager.Artifacts[result];
        // 선택하면, 유물 획득 정보 출력하기 & 선택 정보 텍스트 비활성화하기
        artifactInfoGO.transform.localPosition = artifactInfoPositions[index];
        artifactName.text = Localization.Instance.Get("artifact_name_" + artifact.id);
        // The damage modifier is shown as a whole percent, so 0.25 shows as 25. The effect value
        // is shown as is when it is an integer, and times 100 otherwise.
        artifactDesc.text = string.Format(Localization.Instance.Get("artifact_damage2"), (int)(artifact.baseDamageModifier * 100f))
            + "\n" + string.Format(Localization.Instance.Get("artifact_effect_" + artifact.id),
                artifact.isVariableInteger ? artifact.baseEffectValue : artifact.baseEffectValue * 100f);
        selectText.gameObject.SetActive(false);

        uiChests[index].Open(BundleManager.Instance.GetAsset<Sprite>(
            GameConfig.Instance.bundleUi, "ArtifactIcon2_" + artifact.id));
    }

    /// <summary>
    /// The info panel appears only after the open animation, so it never shows over a closed chest.
    /// </summary>
    private void OnEndOpenChestAnimation()
    {
        // 보물상자가 열린 후 유물 정보 표시
        artifactInfoGO.SetActive(true);
    }

    private void OnClickChestButton(int index)
    {
        SelectChest(index);
    }

    /// <summary>
    /// 닫기 버튼을 클릭했습니다.
    /// </summary>
    public override void OnClickCloseButton()
    {
        // 효과음
        AudioManager.Instance.PlaySound("Click");

        // [System.Action] 닫기 버튼을 클릭했습니다.
        if (onClickCloseButton != null)
        {
            onClickCloseButton();
        }
    }

    /// <summary>
    /// 획득 버튼을 클릭했습니다.
    /// </summary>
    public void OnClickGetButton()
    {
        // 효과음
        AudioManager.Instance.PlaySound("Click");

        // [System.Action] 획득 버튼을 클릭했습니다.
        if (onClickGetButton != null)
        {
            onClickGetButton();
        }
    }
}
