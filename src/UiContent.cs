using UnityEngine;

/// <summary>
/// UI 컨텐츠 기본 클래스
/// </summary>
public class UiContent : MonoBehaviour
{
    protected bool isInit;                // 초기화 여부
    public bool IsInit                  // 초기화 여부 프로퍼티
    {
        get
        {
            return isInit;
        }
    }

    /// <summary>
    /// 활성화 함수
    /// </summary>
    public virtual void Show()
    {
        // 비활성화 했다가 다시 활성화한 케이스
        gameObject.SetActive(true);
        // The first Show runs Init and later calls run UpdateContent. An override of Init must
        // call base.Init, otherwise Init runs on every Show.
        if (!isInit)
        {
            Init();
        }
        else
        {
            UpdateContent();
        }
    }

    /// <summary>
    /// 비활성화 함수
    /// </summary>
    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 초기화 함수
    /// </summary>
    protected virtual void Init()
    {
        isInit = true;
    }

    /// <summary>
    /// UI 내용을 갱신하는 함수
    /// </summary>
    public virtual void UpdateContent()
    {

    }
}
