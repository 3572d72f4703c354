using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI 공성 입찰 탭, 공성 참여 탭 UI 데이터 구현, 한 줄의 UI
/// </summary>
public class UiTextCell : MonoBehaviour
{
    [SerializeField] private Text text;     // 각각 한 줄에 대해 나타내 줌

    /// <summary>
    /// 한 줄에 표시할 데이터 구조
    /// </summary>
    public struct Data
    {
        /// <summary>
        /// Set only shows text and color; level and allianceId are read by UiTextTableTabContnent
        /// for its summary.
        /// </summary>
        public string text;     // 클랜의 이름과 클랜의 체력, 공격력, 방어력
        public int level;       // 클랜의 체력, 공격력, 방어력의 합계
        public int allianceId;  // 클랜이 들어가 있는 동맹의 ID
        public UnityEngine.Color color; // color
    }

    /// <summary>
    /// Data 구조의 멤버를 보내주는 함수
    /// </summary>
    /// <param name="data">text: 클랜 이름인 문자열 값, level: 아직 사용 안함.</param>
    public void Set(Data data)
    {
        // Only text and color reach the label; level and allianceId are not used here.
        Set(data.text, data.color);
    }

    /// <summary>
    /// text의 값을 직접적으로 셋팅
    /// </summary>
    /// <param name="value">텍스트의 값</param>
    /// <param name="color">색상(공성전 현황 탭 용)</param>
    public void Set(string value, Color color)
    {
        text.text = value;
        text.color = color;
    }
}
