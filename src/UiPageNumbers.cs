/*
 * Pagination bar built on uiPageNumberMax reusable buttons. Init clones them from a template,
 * InitData works out the page count and shows that many buttons, and SetCurrentPageNumber moves
 * the window of numbers as the current page changes. Clicks are turned from a slot index into a
 * page number before reaching onClickButton, and clicking the current page does nothing.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class UiPageNumbers : MonoBehaviour {

	public Action<int> onClickButton;

	[SerializeField]
	private UiPageNumber uiPageNumberPrefab;
	[SerializeField]
	private int uiPageNumberMax;

	private UiPageNumber[] uiPageNumbers;
	private int itemCount;
	private int pageCount;

	public int CurrentPageNumber { get; private set; }

	public void Init() {
		uiPageNumbers = new UiPageNumber[uiPageNumberMax];

		for(int i = 0; i < uiPageNumbers.Length; i++) {
			uiPageNumbers[i] = Instantiate(uiPageNumberPrefab, uiPageNumberPrefab.transform.parent);
			uiPageNumbers[i].Index = i;
			uiPageNumbers[i].onClickButton = OnClickPageNumber;
			uiPageNumbers[i].gameObject.SetActive(false);
		}

		Destroy(uiPageNumberPrefab.gameObject);
	}

	public void InitData(int itemCount, int itemPerPageCount) {
		this.itemCount = itemCount;
		// 23 items at 10 per page gives 3 pages.
		pageCount = Mathf.CeilToInt((float)itemCount / itemPerPageCount);

		for(int i = 0; i < uiPageNumbers.Length; i++) {
			// Only the first pageCount slots stay visible when there are fewer pages than slots.
			uiPageNumbers[i].gameObject.SetActive(i < pageCount);
		}
	}

	public void SetCurrentPageNumber(int number) {
		Debug.Log("SetCurrentPageNumber: " + number);

		CurrentPageNumber = number;

		int startNumber;

		// With 5 slots (middleIndex 2) and 20 pages: page 2 starts at 1, page 19 starts at 16, and
		// page 10 starts at 9, showing 9 to 13.
		int middleIndex = uiPageNumberMax / 2;

		// 1. 검색 결과가 전체 MAX 수량 보다 작거나 
		// 2. 페이지 번호가 중간 인덱스 보다 작거나 같거나
		// 3. 페이지 번호가 전체 페이지 갯수 보다 작을 경우

		if(itemCount <= uiPageNumberMax || number <= middleIndex || pageCount <= uiPageNumberMax) {
			startNumber = 1;
		}
		// 페이지 번호가 총페이지 - 사이드 페이지 보다 크거나 같을 경우
		else if(number >= pageCount - middleIndex && number != middleIndex) {
			startNumber = pageCount - uiPageNumberMax + 1;
		}
		else {
			startNumber = (number - middleIndex) + 1;
		}

		for(int i = 0; i < uiPageNumbers.Length; i++) {
			uiPageNumbers[i].Number = startNumber + i;
			uiPageNumbers[i].Active = uiPageNumbers[i].Number == CurrentPageNumber;
		}
	}

	private void OnClickPageNumber(int index) {
		if(uiPageNumbers[index].Active)
			return;

		if(onClickButton != null)
			onClickButton(uiPageNumbers[index].Number);
	}
}
