using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI 클랜 지도 아이템, 클랜 건물에 대한 UI
/// </summary>
public class UiMapItem : MonoBehaviour
{
    public Action<int> onClickButton;      // 클릭 버튼 콜백

    [SerializeField] private Image flagImage;   // 클랜 주인인 경우 보여주는 이미지
    [SerializeField] private GameObject joinedGO;     // 공성 참여 여부 표시

    int _buildingId;

    /// <summary>
    /// 셋팅 함수
    /// </summary>
    /// <param name="buildingId"></param>
    /// <param name="isJoined"></param>
    /// <param name="isFlag"></param>
    /// <param name="flagColor"></param>
    public void Set(int buildingId, bool isJoined, bool isFlag, Color flagColor = default)
    {
        // The stored id is what the click callback receives.
        _buildingId = buildingId;
        joinedGO.SetActive(isJoined);
        flagImage.gameObject.SetActive(isFlag);
        // The color is applied even while the flag is hidden; the default value is fully
        // transparent black.
        flagImage.color = flagColor;
    }

    /// <summary>
    /// 버튼 클릭 시
    /// </summary>
    public void OnClickButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        // A click with no listener only plays the sound.
        if (onClickButton != null)
        {
            onClickButton(_buildingId);
        }
    }
}
