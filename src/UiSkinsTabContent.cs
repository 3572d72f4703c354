/*
 * Tab listing every skin of one skin type. Init clones the cell prefab once per skin, hands each
 * clone the tab's click callbacks, then destroys the prefab. Crystal or event-point changes re-run
 * UpdateCell on all cells, so affordability stays current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UiSkinsTabContent : UiTabContent {
    public Action<int> onClickSelectButton;
    public Action<int> onClickButton;

    [SerializeField] private E_SkinType skinType;
    [SerializeField] private UiSkinCell uiSkinCellPrefab;

    private UiSkinCell[] uiSkinCells;

    private void OnEnable() {
        GameController.onCrystalsChanged += this.OnCrystalsChanged;
        GameController.onEventPointChanged += this.OnEventPointChanged;
    }

    private void OnDisable() {
        GameController.onCrystalsChanged -= this.OnCrystalsChanged;
        GameController.onEventPointChanged -= this.OnEventPointChanged;
    }

    private void OnCrystalsChanged(long value) {
        this.UpdateContent();
    }

    private void OnEventPointChanged(int value) {
        this.UpdateContent();
    }

    protected override void Init() {
        base.Init();

        List<UiSkinCell> uiSkinCells = new List<UiSkinCell>();

        Skin[] skins = SingletonResources<DataCenter>.Instance.SkinManager.GetSkins(this.skinType);

        for (int index = 0; index < skins.Length; index++) {
            UiSkinCell uiSkinCell = UnityEngine.Object.Instantiate(this.uiSkinCellPrefab, this.uiSkinCellPrefab.transform.parent);

            uiSkinCell.Init(skins[index]);

            // The delegate references are copied at Init, so the owner must assign
            // onClickSelectButton and onClickButton before Init runs. Later assignments to the
            // tab's fields do not reach the cells.
            uiSkinCell.onClickSelectButton = this.onClickSelectButton;
            uiSkinCell.onClickButton = this.onClickButton;

            uiSkinCells.Add(uiSkinCell);
        }

        this.uiSkinCells = uiSkinCells.ToArray();

        // Clones are parented beside the prefab, which serves only as a template; removing it
        // leaves just the real cells.
        Destroy(this.uiSkinCellPrefab.gameObject);

        this.UpdateContent();
    }

    public override void UpdateContent() {
        base.UpdateContent();

        for (int index = 0; index < this.uiSkinCells.Length; index++) {
            this.uiSkinCells[index].UpdateCell();
        }
    }
}
