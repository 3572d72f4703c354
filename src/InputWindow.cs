using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text entry dialog. OK hands the current field text to the callback.
/// </summary>
public class InputWindow : Window
{
    /// <summary>
    /// [System.Action] 확인 버튼을 클릭했습니다. 콜백을 설정합니다.
    /// </summary>
    public Action<string> onClickOkButton;

    /// <summary>
    /// [System.Action] 닫기 버튼을 클릭했습니다. 콜백을 설정합니다.
    /// </summary>
    public Action onClickCloseButton;

    [Header("입력 윈도우")]
    // 입력 필드
    [SerializeField]
    private InputField inputField;

    /// <summary>
    /// 윈도우를 표시합니다.
    /// </summary>
    /// <param name="animation">애니메이션 표시 여부</param>
    public void Show(string text, int characterLimit = 0, bool animation = true)
    {
        base.Show(animation);

        inputField.text = text;
        // A characterLimit of 0 means no limit in Unity's InputField.
        inputField.characterLimit = characterLimit;
    }

    /// <summary>
    /// 윈도우를 숨깁니다.
    /// </summary>
    /// <param name="animation">애니메이션 표시 여부</param>
    public override void Hide(bool animation = true)
    {
        // Callbacks are cleared on hide so a reused window can't fire a previous caller's
        // handlers.
        base.Hide(animation);

        // [System.Action] 확인 버튼을 클릭했습니다. 콜백을 초기화합니다.
        onClickOkButton = null;

        // [System.Action] 닫기 버튼을 클릭했습니다. 콜백을 초기화합니다.
        onClickCloseButton = null;
    }

    /// <summary>
    /// 확인 버튼을 클릭했습니다.
    /// </summary>
    public void OnClickOkButton()
    {
        // 효과음
        AudioManager.Instance.PlaySound("Click");

        // [System.Action] 확인 버튼을 클릭했습니다.
        if (onClickOkButton != null)
        {
            // The text is passed as typed, including empty, with no trimming or validation here.
            onClickOkButton(inputField.text);
        }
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
}
