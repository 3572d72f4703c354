/*
 * Shows the clan tab as one of two child panels, chosen by whether the player belongs to a clan,
 * and runs clan creation from the not-in-clan panel. The creation window offers three routes:
 * paying in-game currency through the CreatingClan coroutine, buying through the store via
 * PurchaseHandler, or creating directly through CreateClan. The store route spans separate calls.
 * CreateClanForReal stores the name in the clanName field and starts the purchase. The
 * purchase-complete callback then reports the transaction to the server and calls CreateClan with
 * that stored name. Every network failure hides the loading window and shows a localized error
 * keyed by the server code.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using System.Collections;

/// <summary>
/// UI 탭 컨텐츠, Clan
/// </summary>
public class UiClanTabContent : UiTabContent
{
    [SerializeField] private UiWithoutClanContent uiWithoutClanContent;     // 클랜 소속이 아닌 경우에 보여지는 UI 화면
    [SerializeField] private UiClanContent uiClanContent;   // 클랜 소속된 경우에 나옴

    /// <summary>
    /// Holds the name typed for a store-bought clan between CreateClanForReal and
    /// OnPurchaseComplete, because the purchase callback receives only the product and not the
    /// name.
    /// </summary>
    string clanName;

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable ties the purchase callbacks to the
        // component's active state, so results that arrive while the tab is disabled do not reach
        // these handlers.
        PurchaseHandler.onPurchaseFailed += OnPurchaseFailed;
        PurchaseHandler.onPurchaseComplete += OnPurchaseComplete;
        PurchaseHandler.onTransactionsRestored += OnTransactionsRestored;
    }

    private void OnDisable()
    {
        PurchaseHandler.onPurchaseFailed -= OnPurchaseFailed;
        PurchaseHandler.onPurchaseComplete -= OnPurchaseComplete;
        PurchaseHandler.onTransactionsRestored -= OnTransactionsRestored;
    }

    /// <summary>
    /// 초기화 함수
    /// </summary>
    protected override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// 활성화 함수, 클랜 탭에서 내가 클랜 멤버인지의 여부에 따라 클랜 소속이 아닌 경우에 나오는 UI 화면과 클랜 소속인 경우 나오는 UI 화면을 보여주는 함수
    /// </summary>
    public override void Show()
    {
        base.Show();

        // Both panels are hidden first so that exactly one of them is visible after the branch
        // below, even if membership changed since the last Show.
        uiWithoutClanContent.Hide();
        uiClanContent.Hide();

        if (SingletonMonoBehaviour<ClanManager>.Instance.IsClanMember)
        {
            ShowClanContent();
        }
        else
        {
            ShowWithoutClanContent();
        }
    }

    /// <summary>
    /// 클랜 소속이 아닌 경우 나타나는 UI 화면, 클랜 소속이 아니면 클랜의 이름을 입력하여 클랜을 생성하거나 클랜을 검색하여 클랜 가입 신청 가능
    /// </summary>
    private void ShowWithoutClanContent()
    {
        // The handlers are assigned with =, not added, so each Show replaces the previous
        // callbacks on the panel and on the creation window instead of stacking them.
        uiWithoutClanContent.onClickCreateClanButton = () =>
        {
            CreateClanWindow createClanWindow = WindowManager.Instance.GetWindow<CreateClanWindow>();
            createClanWindow.onClickCreateButton = (string clanName) =>
            {
                // Currency route: the window closes before the coroutine starts, and the
                // coroutine's creation-error handler shows the window again.
                createClanWindow.Hide(true);
                StartCoroutine(CreatingClan(clanName));
            };
            createClanWindow.onClickCreateForRealButton = (string clanName) =>
            {
                // Store route: the server creation waits until OnPurchaseComplete fires.
                CreateClanForReal(clanName);
            };
            createClanWindow.onClickPurchasedCreationButton = (string clanName) =>
            {
                // Goes straight to CreateClan with no purchase or currency step.
                CreateClan(clanName);
            };
            createClanWindow.onClickCloseButton = () =>
            {
                createClanWindow.Hide(true);
            };
            createClanWindow.Show(true);
        };
        uiWithoutClanContent.onClickSearchClanButton = () =>
        {
            // Search is not handled here; it switches the clan controller's page tabs to index 1.
            SingletonMonoBehaviour<ClanController>.Instance.PageUiTabs.SetActiveTabIndex(1);
        };
        uiWithoutClanContent.Show();
    }

    /// <summary>
    /// 클랜에 소속된 경우에 나타나는 화면
    /// </summary>
    private void ShowClanContent()
    {
        uiClanContent.Show();
    }

    private void CreateClanForReal(string clanName)
    {
        Debug.Log("Creating clan");
        // The loading window stays up until one of the three PurchaseHandler callbacks hides it.
        WindowManager.Instance.GetWindow<LoadingWindow>().Show(false);
        SingletonMonoBehaviour<PurchaseHandler>.Instance.InitiatePurchase("clanCreate");

        this.clanName = clanName;

    }

    /// <summary>
    /// 상품구매 실패 시 (Callback)
    /// </summary>
    /// <param name="product"></param>
    /// <param name="purchaseFailureReason"></param>
    void OnPurchaseFailed(Product product, PurchaseFailureReason purchaseFailureReason)
    {
        // A failed purchase only removes the loading window; no message is shown and no clan is
        // created.
        WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);

    }

    /// <summary>
    /// 이미 구입했는지 확인 (Callback)
    /// </summary>
    /// <param name="value">구입한 적이 있으면 true</param>
    void OnTransactionsRestored(bool value)
    {
        WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);

    }

    /// <summary>
    /// 상품구매 성공 시 (Callback)
    /// </summary>
    /// <param name="args"></param>
    void OnPurchaseComplete(PurchaseEventArgs args)
    {
        // The store item is found by the purchased product id, and its productId and price (cast
        // to int) are sent together with the transaction id and the receipt.
        StoreItem storeItem = SingletonResources<DataCenter>.Instance.StoreItemManager.GetByPoductId(args.purchasedProduct.definition.id);

        SingletonMonoBehaviour<NetworkController>.Instance.SetTransaction(Config.STORE_TYPE, args.purchasedProduct.transactionID, storeItem.productId, (int)storeItem.price, args.purchasedProduct.receipt, () =>
        {
            Debug.Log("Purchasing OK!!! " + storeItem.productId);

            // 구매 정보 서버 전송 성공
            WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);

            // Uses the clanName field set by CreateClanForReal.
            CreateClan(clanName);

        }, (code, message) =>
        {
            // 에러났을 경우
            Debug.Log("Error: " + message + " code: " + code);

            WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);

            MessageWindow errorWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            errorWindow.onClickOkButton = () =>
            {
                errorWindow.Hide(true);
            };
            errorWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
    }


    /// <summary>
    /// 구매가 끝난 뒤 클랜을 생성하는 함수
    /// </summary>
    /// <param name="clanName"></param>
    void CreateClan(string clanName)
    {
        // The purchase flag is set before the server call and is cleared only in the success
        // handler, so a failed creation leaves it true.
        SingletonResources<DataCenter>.Instance.IsClanCreationPurchased = true;
        AdsController.IsShowAds = false;
        // 클랜 생성하기

        StoreItem storeItem = SingletonResources<DataCenter>.Instance.StoreItemManager.StoreItems[24];    //clanCreate

        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);

        SingletonMonoBehaviour<NetworkController>.Instance.ClansCreate(clanName, "", () =>
        {
            loadingWindow.Hide(false);
            SingletonResources<DataCenter>.Instance.IsClanCreationPurchased = false;
            // Flushes pending PlayerPrefs changes to disk before the player can move on to the
            // scene load.
            PlayerPrefs.Save();

            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton += () =>
            {
                messageWindow.Hide(true);
                // The clan scene loads only after the player confirms the success message.
                SceneController.Instance.LoadScene("Scenes/ClanScene", true, false, false);
            };

            // Two lookups are nested: the store item's description, formatted with its value, is
            // inserted into the purchase message.
            messageWindow.Show(string.Format(Localization.Instance.Get("msg_store_buy_item"), string.Format(Localization.Instance.Get("store_item_desc_" + storeItem.id), storeItem.value)), true);

        }, (code, message) =>
        {
            loadingWindow.Hide(false);
            MessageWindow errorMessageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            errorMessageWindow.onClickOkButton = () =>
            {
                errorMessageWindow.Hide(true);
            };
            errorMessageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
    }

    /// <summary>
    /// 게임 재화를 차감한 뒤 클랜을 생성하는 코루틴
    /// </summary>
    /// <param name="clanName"></param>
    /// <returns></returns>
    IEnumerator CreatingClan(string clanName)
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        bool isCurrencySync = false;
        // Sends a change of the negated clanCreatePrice for currency argument 0, so a price of 500
        // is sent as -500.
        UnityWebRequest currencyChangeRequest = SingletonMonoBehaviour<NetworkController>.Instance.ChangeCurrency(0, -(int)SingletonScriptableObject<GameConfig>.Instance.clanCreatePrice, () =>
        {
            loadingWindow.Hide(false);
            SingletonResources<DataCenter>.Instance.IsClanCreationPurchased = true;
            // This flag is the only way the success callback tells the coroutine to continue; the
            // error path leaves it false.
            isCurrencySync = true;
        }, (code, message) =>
        {
            loadingWindow.Hide(false);
            MessageWindow errorMessageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            errorMessageWindow.onClickOkButton = () =>
            {
                errorMessageWindow.Hide(true);
            };
            errorMessageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
        // Polls the request once per frame until it finishes.
        while (!currencyChangeRequest.isDone)
        {
            yield return null;
        }
        // Yields one more frame after isDone before isCurrencySync is read, because the flag is
        // set by the callback and not by the request itself.
        yield return null;
        if (!isCurrencySync)
        {
            // The error callback has already shown its message, so the coroutine stops without
            // sending a creation request.
            yield break;
        }
        loadingWindow.Show(false);
        UnityWebRequest createClanRequest = SingletonMonoBehaviour<NetworkController>.Instance.ClansCreate(clanName, "", () =>
        {
            loadingWindow.Hide(false);
            // Clears the flag just as CreateClan does, but goes straight to the clan scene without
            // a confirmation message.
            SingletonResources<DataCenter>.Instance.IsClanCreationPurchased = false;
            PlayerPrefs.Save();
            SceneController.Instance.LoadScene("Scenes/ClanScene", true, false, false);
        }, (code, message) =>
        {
            loadingWindow.Hide(false);
            MessageWindow errorMessageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            errorMessageWindow.onClickOkButton = () =>
            {
                errorMessageWindow.Hide(true);
                // Reopens the creation window so another name can be tried.
                // IsClanCreationPurchased stays true here because only the success handler clears
                // it.
                WindowManager.Instance.GetWindow<CreateClanWindow>().Show(true);
            };
            errorMessageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
        // Keeps the coroutine alive until the creation request completes.
        while (!createClanRequest.isDone)
        {
            yield return null;
        }
    }
}
