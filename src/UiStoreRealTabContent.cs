/*
 * Store tab for real-money and group-2 items. Cells are created only once the purchase service is
 * initialized, either in Init or later on its initialized event, and are kept in a dictionary by
 * item id. When purchasing is ready, UpdateContent shows and refreshes every cell and hides one of
 * the two nickname-change cells. Otherwise it shows a refresh button that restarts initialization.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class UiStoreRealTabContent : UiTabContent {
    [SerializeField] private GameObject loadingGO;
    [SerializeField] private Button refreshButton;
    [SerializeField] private Button restoreButton;
    [SerializeField] private UiStoreCell uiStoreCellPrefab;

    /// <summary>
    /// Cells for items 21 and 22; TryGetValue leaves them null when those items have no cell.
    /// </summary>
    private UiStoreCell changeNicknameCell;
    private UiStoreCell freeChangingNicknameCell;

    /// <summary>
    /// Keyed by item id, so two group-1 or group-2 items with the same id make Add throw.
    /// </summary>
    private Dictionary<int, UiStoreCell> _uiStoreCells = new Dictionary<int, UiStoreCell>();

    private void OnEnable() {
        GameController.onCollectStoreItem += this.OnCollectStoreItem;
        GameController.onNicknameChanged += this.OnNickChanged;

        PurchaseHandler.onInitialized += this.OnStoreInitialized;
        PurchaseHandler.onInitializeFailed += this.OnInitializeFailed;
    }

    private void OnDisable() {
        GameController.onCollectStoreItem -= this.OnCollectStoreItem;
        GameController.onNicknameChanged -= this.OnNickChanged;

        PurchaseHandler.onInitialized -= this.OnStoreInitialized;
        PurchaseHandler.onInitializeFailed -= this.OnInitializeFailed;
    }

    private void OnCollectStoreItem(int value) {
        this.UpdateContent();
    }

    private void OnNickChanged() {
        this.UpdateContent();
    }

    private void OnStoreInitialized() {
        this.StoreItemInits();
        this.UpdateContent();
    }

    private void OnInitializeFailed() {
        this.UpdateContent();
    }

    protected override void Init() {
        base.Init();

        // The prefab stays inactive as a template, and clones copy that inactive state.
        // UpdateContent makes each cell active.
        this.uiStoreCellPrefab.gameObject.SetActive(false);

        if (SingletonMonoBehaviour<PurchaseHandler>.Instance.IsInitialized()) {
            this.StoreItemInits();
        }
    }

    public override void Show() {
        base.Show();

        if (SingletonResources<DataCenter>.Instance.IsChangeNicknamePurchased) {
            GameController.Instance.CollectStoreItem(22);
        }

        if (SingletonResources<DataCenter>.Instance.IsPremiumAccountPurchased) {
            GameController.Instance.CollectStoreItem(23);
        }
    }

    /// <summary>
    /// Group-1 items other than id 19 take their localized price string from the purchase product.
    /// Group-2 items need no product, and other groups get no cell.
    /// </summary>
    private void StoreItemInits() {
        List<UiStoreCell> uiStoreCells = new List<UiStoreCell>();
        foreach (StoreItem item in SingletonResources<DataCenter>.Instance.StoreItemManager.StoreItems) {
            if (item.groupIndex == 1) {
                if (item.id != 19) {
                    Product product = SingletonMonoBehaviour<PurchaseHandler>.Instance.GetProduct(item.productId);
                    item.DisplayPrice = product.metadata.localizedPriceString;

                    UiStoreCell cell = Instantiate(this.uiStoreCellPrefab, this.uiStoreCellPrefab.transform.parent);

                    cell.Init(item);
                    uiStoreCells.Add(cell);
                    _uiStoreCells.Add(item.id, cell);
                }
            } else if (item.groupIndex == 2) {

                UiStoreCell cell = Instantiate(this.uiStoreCellPrefab, this.uiStoreCellPrefab.transform.parent);

                cell.Init(item);
                uiStoreCells.Add(cell);
                _uiStoreCells.Add(item.id, cell);
            }
        }

        _uiStoreCells.TryGetValue(21, out changeNicknameCell);
        _uiStoreCells.TryGetValue(22, out freeChangingNicknameCell);

        // Must run only once: ids go into the dictionary with Add, and the prefab it clones from
        // is destroyed here.
        Destroy(this.uiStoreCellPrefab.gameObject);

        this.UpdateContent();
    }

    public override void UpdateContent() {
        base.UpdateContent();

        // Everything is hidden first, then one state is shown: the cells and optional restore
        // button when initialized, the refresh button otherwise. The loading indicator stays off
        // unless a refresh click turned it on.
        this.loadingGO.SetActive(false);
        this.refreshButton.gameObject.SetActive(false);
        this.restoreButton.gameObject.SetActive(false);

        if (SingletonMonoBehaviour<PurchaseHandler>.Instance.IsInitialized()) {
            if (SingletonMonoBehaviour<PurchaseHandler>.Instance.NeedRestoreButton()) {
                this.restoreButton.gameObject.SetActive(true);
            }

            foreach (KeyValuePair<int, UiStoreCell> storeCell in _uiStoreCells) {
                storeCell.Value.gameObject.SetActive(true);
                storeCell.Value.UpdateCell();
            }
            // The free nickname cell is hidden when IsNicknameChangedFree is set, and the paid one
            // otherwise, so at most one of them shows.
            if (SingletonResources<DataCenter>.Instance.IsNicknameChangedFree) {
                this.freeChangingNicknameCell.gameObject.SetActive(false);
            }
            else {
                this.changeNicknameCell.gameObject.SetActive(false);
            }
        } else {
            this.refreshButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Restarts initialization and shows loading. The success or failure event then calls
    /// UpdateContent, which hides the loading indicator again.
    /// </summary>
    public void OnClickRefreshButton() {
        SingletonMonoBehaviour<PurchaseHandler>.Instance.InitializePurchasing();

        this.loadingGO.SetActive(true);
        this.refreshButton.gameObject.SetActive(false);
    }

    public void OnClickRestoreButton() {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
        GameController.Instance.RestoreTransactions();
    }
}
