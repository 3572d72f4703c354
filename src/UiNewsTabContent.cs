/*
 * Shows news text in a tab, fetched from the network when the tab is shown while the text is
 * empty. While a request runs, the text is hidden and a loading indicator shows, and hiding the
 * tab aborts an unfinished request. On error, a message window shows the localized text for the
 * error code.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class UiNewsTabContent : UiTabContent
{
    [SerializeField] private Text contentText;
    [SerializeField] private GameObject loadingGO;

    private UnityWebRequest getNewsRequest;

    protected override void Init()
    {
        base.Init();

        contentText.text = null;

        UpdateContent();
    }

    public override void Show()
    {
        base.Show();

        // Empty text means nothing has loaded yet or the last load failed, so each Show retries
        // until text arrives.
        if (string.IsNullOrEmpty(contentText.text))
        {
            QueryGetNews();
        }

        UpdateContent();
    }

    public override void Hide()
    {
        base.Hide();

        // Only a request that is still running is aborted. The text stays empty, so the next Show
        // requests again.
        if (getNewsRequest != null && !getNewsRequest.isDone)
        {
            getNewsRequest.Abort();
        }
    }

    public override void UpdateContent()
    {
        base.UpdateContent();

        if (getNewsRequest != null && !getNewsRequest.isDone)
        {
            contentText.gameObject.SetActive(false);
            loadingGO.SetActive(true);
        }
        else
        {
            contentText.gameObject.SetActive(true);
            loadingGO.SetActive(false);
        }
    }

    private void QueryGetNews()
    {
        getNewsRequest = SingletonMonoBehaviour<NetworkController>.Instance.GetNews((value) =>
        {
            contentText.text = value;
            // Re-run so the finished request swaps the loading indicator back for the text.
            UpdateContent();
        },
        (code, message) =>
        {
            UpdateContent();

            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();

            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide();
            };

            messageWindow.Show(Localization.Instance.Get("error_" + code));
        });
    }
}
